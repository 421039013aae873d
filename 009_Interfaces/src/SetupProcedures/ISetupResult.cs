/*
 * The outcome of a setup run: whether it succeeded, whether a reboot is needed, and the error
 * codes collected.
 */
using System.Collections.Generic;
using Interfaces.Core;

namespace Interfaces.SetupProcedures
{
    public interface ISetupResult
    {
        bool IsSuccessful { get; }
        bool NeedReboot { get; }
        IEnumerable<InternalErrorCode> Errors { get; }
    }
}
