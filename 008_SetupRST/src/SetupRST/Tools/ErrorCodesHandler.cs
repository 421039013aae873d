/*
 * Turns InternalErrorCode values into user-facing texts and sorts codes into fatal errors and
 * warnings shown to the user. Each decision reads attributes declared on the enum field of the
 * code, and every message falls back to the generic text when no specific one is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Interfaces;
using Interfaces.Core;

namespace SetupRST.Tools
{
    /// <summary>
    /// Reads the ResourceKey and Warning attributes of the codes; the texts are in ErrorMessages.resx.
    /// </summary>
    public class ErrorCodesHandler : IErrorCodesHandler
    {
        private const string _genericMessageKey = "ERROR_UNEXPECTED";

        /// <summary>
        /// Static and shared; GetString returns the text for the current UI culture.
        /// </summary>
        private static readonly ResourceManager _messages =
            new ResourceManager("SetupRST.Tools.ErrorMessages", typeof(ErrorCodesHandler).Assembly);

        /// <summary>
        /// The exception is not inspected, so the result is always the generic message.
        /// </summary>
        public string GetUserFriendlyMessage(Exception exception)
        {
            return _messages.GetString(_genericMessageKey);
        }

        /// <summary>
        /// A ResourceKeyAttribute wins over a WarningAttribute. A missing key, an empty key or a
        /// key with no text in the resources all yield the generic message.
        /// </summary>
        public string GetUserFriendlyMessage(InternalErrorCode code)
        {
            var key = GetAttribute<ResourceKeyAttribute>(code)?.ResourceKey ?? GetAttribute<WarningAttribute>(code)?.ResourceKey;
            return (string.IsNullOrEmpty(key) ? null : _messages.GetString(key)) ?? _messages.GetString(_genericMessageKey);
        }

        /// <summary>
        /// Each code that passes the filter has a WarningAttribute, so reading its ResourceKey
        /// needs no null check.
        /// </summary>
        public IEnumerable<string> GetFilteredWarningsDataTemplates(IEnumerable<InternalErrorCode> warnings)
        {
            // The same filter as GetWarningCodesForUser, so the warnings step and the router agree.
            return GetWarningCodesForUser(warnings).Select(code => GetAttribute<WarningAttribute>(code).ResourceKey).ToList();
        }

        /// <summary>
        /// Any code without a WarningAttribute counts as fatal, including codes that carry no
        /// attribute at all.
        /// </summary>
        public IEnumerable<InternalErrorCode> GetFatalErrors(IEnumerable<InternalErrorCode> errors)
        {
            return errors.Where(code => GetAttribute<WarningAttribute>(code) == null).ToList();
        }

        public IEnumerable<InternalErrorCode> GetWarningCodesForUser(IEnumerable<InternalErrorCode> errors)
        {
            return errors.Where(code => GetAttribute<WarningAttribute>(code)?.HasUserMessage == true).ToList();
        }

        /// <summary>
        /// Finds the enum field by name; a value that is not a single defined member formats as a
        /// number or a list, GetField returns null, and so does this.
        /// </summary>
        private static T GetAttribute<T>(InternalErrorCode code) where T : Attribute
        {
            return typeof(InternalErrorCode).GetField(code.ToString())?.GetCustomAttribute<T>();
        }
    }
}
