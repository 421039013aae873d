/*
 * Turns exceptions and InternalErrorCode values into user-facing text, and filters code lists into
 * fatal errors, warnings to show the user, and the data templates for those warnings.
 */
using System;
using System.Collections.Generic;
using Interfaces.SetupProcedures;
using Interfaces.Core.Driver;
using Interfaces.Core;

namespace Interfaces
{
    public interface IErrorCodesHandler
    {
        string GetUserFriendlyMessage(Exception exception);

        string GetUserFriendlyMessage(InternalErrorCode code);

        IEnumerable<string> GetFilteredWarningsDataTemplates(IEnumerable<InternalErrorCode> warnings);

        IEnumerable<InternalErrorCode> GetFatalErrors(IEnumerable<InternalErrorCode> errors);

        IEnumerable<InternalErrorCode> GetWarningCodesForUser(IEnumerable<InternalErrorCode> errors);
    }
}
