/*
 * Decides whether an MVA audio processing object is attached to a capture endpoint. It compares
 * the string values under that endpoint's FX properties registry key with the CLSID list from the
 * APO data supplier.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using MvaAppNetFrameworkShared.Models;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    public class ApoVerificator : IApoVerificator
    {
        #region Private members

        private readonly IRegistryService _registryService;
        private readonly IApoDataSupplier _apoDataSupplier;

        #endregion

        #region Constructors

        public ApoVerificator(IRegistryService registryService, IApoDataSupplier apoDataSupplier)
        {
            _registryService = registryService;
            _apoDataSupplier = apoDataSupplier;
        }

        #endregion

        #region IApoVerificator members

        public bool IsMvaApoSet(AudioDevice captureDevice)
        {
            // Built into an array once, so the supplier's registry scan runs a single time rather
            // than once for every FX value checked.
            var mvaApoClsids = _apoDataSupplier.MvaApoClsids.ToArray();
            // Values that are not strings are skipped. The comparison ignores case, so a CLSID
            // stored in lower case still counts as a match.
            return _registryService
                .GetValues(RegistryHive.LocalMachine, $@"{RegistryConsts.CaptureMMDevices}\{captureDevice.Guid}\{MvaConsts.FxPropertiesKeyName}")
                .Values.OfType<string>()
                .Any(x => mvaApoClsids.Contains(x, StringComparer.OrdinalIgnoreCase));
        }

        #endregion
    }
}
