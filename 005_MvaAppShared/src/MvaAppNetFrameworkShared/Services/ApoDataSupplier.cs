/*
 * Finds the audio processing object CLSIDs that belong to MVA. It lists every subkey of the HKLM
 * audio processing objects key and keeps those whose FriendlyName value is a string containing the
 * MVA name part.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    public class ApoDataSupplier : IApoDataSupplier
    {
        #region Private members

        private readonly IRegistryService _registryService;

        #endregion

        #region Constructors

        public ApoDataSupplier(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        #endregion

        #region IApoDataSupplier members

        /// <summary>
        /// The registry is read again on each access. A subkey whose FriendlyName is missing or not
        /// a string is dropped, because the null-conditional gives null and null == true is false.
        /// </summary>
        public IEnumerable<string> MvaApoClsids =>
            _registryService.GetSubKeyNames(RegistryHive.LocalMachine, MvaConsts.AudioProcessingObjectsKeyPath)
                .Where(x => (_registryService.GetValue(RegistryHive.LocalMachine, $@"{MvaConsts.AudioProcessingObjectsKeyPath}\{x}", "FriendlyName") as string)?.Contains(MvaConsts.MvaApoFriendlyNamePart) == true)
                .ToArray();

        #endregion
    }
}
