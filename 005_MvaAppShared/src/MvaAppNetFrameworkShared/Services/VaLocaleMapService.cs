/*
 * Checks for and records locales in a locale map kept as registry values under the local machine
 * hive: one value per culture name, holding the culture's LCID as a DWord.
 */
using System.Globalization;
using Microsoft.Win32;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    public class VaLocaleMapService : IVaLocaleMapService
    {
        #region Private members

        private readonly IRegistryService _registryService;

        #endregion

        #region Constructors

        public VaLocaleMapService(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        #endregion

        #region IVaLocaleMapService members

        /// <summary>
        /// Any existing value counts as present, whatever its type or data.
        /// </summary>
        public bool ContainsLocale(CultureInfo cultureInfo) =>
            _registryService.GetValue(RegistryHive.LocalMachine, MvaConsts.VaLocaleMapKeyPath, cultureInfo.Name) != null;

        /// <summary>
        /// Writing again overwrites the value; e.g. en-US is stored as the DWord 1033.
        /// </summary>
        public void AddLocale(CultureInfo cultureInfo) =>
            _registryService.SetValue(RegistryHive.LocalMachine, MvaConsts.VaLocaleMapKeyPath, cultureInfo.Name, cultureInfo.LCID, RegistryValueKind.DWord);

        #endregion
    }
}
