/*
 * Checks a test-app configuration in stages: not empty, complete entries, a language present, and
 * one shared language. The first stage that fails returns false, and its reason goes to the
 * injected logger only when logErrors is set. A configuration passes only after every stage
 * succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using MvaAppApiShared.Settings;
using MvaAppShared.Logging;

namespace MvaAppApiShared.Services
{
    public class ModelsConfigValidator : IModelsConfigValidator
    {
        #region Private members

        private readonly ILoggerService _loggerService;

        #endregion

        #region Constructors

        public ModelsConfigValidator(ILoggerService loggerService)
        {
            _loggerService = loggerService;
        }

        #endregion

        #region IModelsConfigValidator members

        public bool ValidateModelsConfiguration(IEnumerable<MvaAppConfiguration> appsConfiguration, bool logErrors)
        {
            // The source is materialised once, so the later passes do not enumerate it again. A
            // null source counts as empty.
            var configs = appsConfiguration?.ToArray();
            if (configs == null || configs.Length == 0)
            {
                return fail("No app is configured", logErrors);
            }

            // A null entry fails here as well, through x?.Application.
            if (configs.Any(x => x?.Application == null || x.Model == null || string.IsNullOrEmpty(x.Model.Guid)))
            {
                return fail("An app or its keyword activation model is missing", logErrors);
            }

            if (configs.Any(x => x.Model.CultureInfo == null))
            {
                return fail("A keyword activation model has no language", logErrors);
            }

            // Entries with LCIDs 1033 and 1031 give two distinct values and fail. Two entries with
            // 1033 pass.
            if (configs.Select(x => x.Model.CultureInfo.LCID).Distinct().Count() > 1)
            {
                return fail("Keyword activation models use different languages", logErrors);
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Always returns false, so callers can return its result directly.
        /// </summary>
        private bool fail(string reason, bool logErrors)
        {
            if (logErrors)
            {
                _loggerService.Log(reason, MessageSeverity.Error);
            }

            return false;
        }

        #endregion
    }
}
