/*
 * Marks a field, such as an InternalErrorCode member, as a warning, with an optional resource key.
 */
using System;

namespace Interfaces
{
    [AttributeUsage(AttributeTargets.Field, Inherited=false)]
    public class WarningAttribute : Attribute
    {
        public WarningAttribute()
        {
            this.ResourceKey = null;
        }

        public WarningAttribute(string resourceKey)
        {
            this.ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }
        /// <summary>
        /// HasUserMessage is true only for a non-empty key: the parameterless constructor leaves
        /// the key null and gives false, while any non-empty string gives true.
        /// </summary>
        public bool HasUserMessage => !string.IsNullOrEmpty(this.ResourceKey);
    }
}
