using System.Collections.Generic;
using System.Linq;
using Interfaces.Core;
using Interfaces.SetupProcedures;

namespace SetupRST.Tools.SetupProcedures
{
    public class SetupResult : ISetupResult
    {
        /// <summary>
        /// Errors is copied into a new list, so later changes to the sequence passed in do not
        /// show.
        /// </summary>
        public SetupResult(bool isSuccessful, bool needReboot, IEnumerable<InternalErrorCode> errors = null)
        {
            IsSuccessful = isSuccessful;
            NeedReboot = needReboot;
            // Never null, the router hands it straight to the error handler.
            Errors = errors?.ToList() ?? new List<InternalErrorCode>();
        }

        public bool IsSuccessful { get; }
        public bool NeedReboot { get; }
        public IEnumerable<InternalErrorCode> Errors { get; }

        /// <summary>
        /// A failure never asks for a reboot and carries exactly one code.
        /// </summary>
        public static SetupResult Failure(InternalErrorCode code)
        {
            return new SetupResult(false, false, new[] { code });
        }
    }
}
