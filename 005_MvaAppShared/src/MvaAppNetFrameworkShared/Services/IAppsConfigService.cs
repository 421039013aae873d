using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IAppsConfigService
    {
        AppConfigurationContext GetAppsConfiguration();

        /// <summary>
        /// Production apps: clears ForceUseAarConfig. Test apps: writes the AAR config file and
        /// sets ForceUseAarConfig. Both first remove the test apps' old registrations.
        /// </summary>
        void SetupNewConfiguration(AppConfigurationContext appConfigurationContext);
    }
}
