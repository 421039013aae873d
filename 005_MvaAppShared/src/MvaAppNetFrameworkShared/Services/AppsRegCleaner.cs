/*
 * Deletes the HKLM signal detection configuration key for each known application, found by its
 * package family name. Entries of the one app-info type that the Where clause filters out are
 * skipped.
 */
using System.Linq;
using Microsoft.Win32;
using MvaAppApiShared.Info;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    public class AppsRegCleaner : IAppsRegCleaner
    {
        #region Private members

        private readonly IRegistryService _registryService;
        private readonly IMvaApplicationInfoHolder _mvaApplicationInfoHolder;

        #endregion

        #region Constructors

        public AppsRegCleaner(IRegistryService registryService, IMvaApplicationInfoHolder mvaApplicationInfoHolder)
        {
            _registryService = registryService;
            _mvaApplicationInfoHolder = mvaApplicationInfoHolder;
        }

        #endregion

        #region IAppsRegCleaner members

        public void CleanAppsRegistrations()
        {
            foreach (var app in _mvaApplicationInfoHolder.ApplicationsInfo.Where(x => !(x is CortanaAppInfo)))
            {
                // AppsConfigService calls this before it applies a new configuration, so no app
                // keeps a registration from the previous one.
                _registryService.DeleteKey(RegistryHive.LocalMachine, $@"{RegistryConsts.SignalDetectionConfigurationsKeyPath}\{app.PackageFamilyName}");
            }
        }

        #endregion
    }
}
