using System;
using Interfaces.Core;

namespace SetupRST.Tools
{
    /// <summary>
    /// A setup failure that carries the code the procedures report in their result.
    /// </summary>
    public class SetupException : Exception
    {
        public SetupException(InternalErrorCode errorCode, Exception innerException = null)
            : base(errorCode.ToString(), innerException)
        {
            ErrorCode = errorCode;
        }

        public InternalErrorCode ErrorCode { get; }
    }
}
