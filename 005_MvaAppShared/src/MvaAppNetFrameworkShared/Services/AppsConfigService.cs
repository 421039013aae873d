/*
 * Switches between the production apps and a set of test apps driven by the AAR config. Reading
 * builds a context from the forced flag and returns the AAR config only when the flag is set.
 * Writing first clears the app registrations, then either clears the flag or writes the config and
 * sets the flag.
 */
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public class AppsConfigService : IAppsConfigService
    {
        #region Private members

        private readonly IAarConfigService _aarConfigService;
        private readonly IAppsRegCleaner _appsRegCleaner;

        #endregion

        #region Constructors

        public AppsConfigService(IAarConfigService aarConfigService, IAppsRegCleaner appsRegCleaner)
        {
            _aarConfigService = aarConfigService;
            _appsRegCleaner = appsRegCleaner;
        }

        #endregion

        #region IAppsConfigService members

        public AppConfigurationContext GetAppsConfiguration()
        {
            // Read once so that UseProductionApps and AppsConfiguration both come from the same
            // flag value.
            var isAarConfigUseForced = _aarConfigService.IsAarConfigUseForced;
            return new AppConfigurationContext()
            {
                UseProductionApps = !isAarConfigUseForced,
                AppsConfiguration = isAarConfigUseForced ? _aarConfigService.ReadAarConfig() : null
            };
        }

        public void SetupNewConfiguration(AppConfigurationContext appConfigurationContext)
        {
            _appsRegCleaner.CleanAppsRegistrations();
            if (appConfigurationContext.UseProductionApps)
            {
                _aarConfigService.IsAarConfigUseForced = false;
                return;
            }

            // The config is written before the flag is set, so if WriteAarConfig throws, the
            // forced flag keeps its earlier value.
            _aarConfigService.WriteAarConfig(appConfigurationContext.AppsConfiguration);
            _aarConfigService.IsAarConfigUseForced = true;
        }

        #endregion
    }
}
