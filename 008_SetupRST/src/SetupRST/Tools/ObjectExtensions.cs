/*
 * Extension helpers for null checks and argument validation; because they are static, they can be
 * called on null receivers without throwing.
 */
using System;

// ReSharper disable once CheckNamespace
namespace SetupRST.Tools
{
    public static class ObjectExtensions
    {
        public static bool IsNull(this object source) => source == null;

        public static bool IsNotNull(this object source) => !source.IsNull();

        /// <summary>
        /// Without argName, the exception carries no parameter name.
        /// </summary>
        public static void ThrowOnNull(this object source, string argName = null)
        {
            if(source.IsNull())
            {
                if(argName.IsNull())
                {
                    throw new ArgumentNullException();
                }

                throw new ArgumentNullException(argName);
            }
        }

        /// <summary>
        /// Null and empty both raise ArgumentException, not ArgumentNullException; argName only
        /// changes the message.
        /// </summary>
        public static void ThrowOnNullOrEmpty(this string source, string argName = null)
        {
            if(string.IsNullOrEmpty(source))
            {
                if(argName.IsNull())
                {
                    throw new ArgumentException("Provided string can't be null or empty.");
                }

                throw new ArgumentException("Provided string for " + argName + " can't be null or empty");
            }
        }
    }
}
