/*
 * Maps each privacy setting to a registry hive, key path, value name and value kind, then reads or
 * writes that value through IRegistryService. Reading and writing share the same lookup, so a
 * setting written as allowed reads back as allowed.
 */
using Microsoft.Win32;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    /// <summary>
    /// Where each setting lives is stated in MvaConsts. Microphone settings are "Allow"/"Deny"
    /// strings, voice activation settings DWORD 1/0.
    /// </summary>
    public class PrivacySettingsService : IPrivacySettingsService
    {
        #region Private members

        private readonly IRegistryService _registryService;

        #endregion

        #region Constructors

        public PrivacySettingsService(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        #endregion

        #region IPrivacySettingsService members

        public bool IsAllowed(PrivacySetting setting, string packageFamilyName = null)
        {
            var (hive, keyPath, valueName, isConsent) = getLocation(setting, packageFamilyName);
            var value = _registryService.GetValue(hive, keyPath, valueName);
            // Anything other than the exact allow string, or an integer other than 1, counts as
            // denied, and so does a missing value.
            return isConsent ? value as string == MvaConsts.ConsentAllow : value as int? == 1;
        }

        public void SetAllowed(PrivacySetting setting, bool allowed, string packageFamilyName = null)
        {
            var (hive, keyPath, valueName, isConsent) = getLocation(setting, packageFamilyName);
            if (isConsent)
            {
                // Consent settings are written as strings and the others as DWORDs, matching the
                // types IsAllowed tests for.
                _registryService.SetValue(hive, keyPath, valueName, allowed ? MvaConsts.ConsentAllow : MvaConsts.ConsentDeny, RegistryValueKind.String);
            }
            else
            {
                _registryService.SetValue(hive, keyPath, valueName, allowed ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        #endregion

        #region Private methods

        private static (RegistryHive Hive, string KeyPath, string ValueName, bool IsConsent) getLocation(PrivacySetting setting, string packageFamilyName)
        {
            // Built for every setting, though only the two per-app voice activation cases use it;
            // a null package family name formats as empty.
            var appVoiceActivationKeyPath = string.Format(MvaConsts.VoiceActivationAppKeyPathFormat, packageFamilyName);
            switch (setting)
            {
                case PrivacySetting.MicrophoneAccessForThisDevice:
                    // Device-wide microphone access lives under HKLM; the same key under HKCU
                    // holds the all-apps setting.
                    return (RegistryHive.LocalMachine, MvaConsts.MicrophoneConsentStoreKeyPath, MvaConsts.ConsentValueName, true);
                case PrivacySetting.AllowAppsToAccessYourMicrophone:
                    return (RegistryHive.CurrentUser, MvaConsts.MicrophoneConsentStoreKeyPath, MvaConsts.ConsentValueName, true);
                case PrivacySetting.AllowAppMicrophonePrivacyAccess:
                    // Per-app microphone consent is a subkey named after the package family, under
                    // the consent store key.
                    return (RegistryHive.CurrentUser, $@"{MvaConsts.MicrophoneConsentStoreKeyPath}\{packageFamilyName}", MvaConsts.ConsentValueName, true);
                case PrivacySetting.AllowAppsToUseVoiceActivation:
                    return (RegistryHive.CurrentUser, MvaConsts.VoiceActivationAllAppsKeyPath, MvaConsts.AgentActivationEnabledValueName, false);
                case PrivacySetting.AllowAppsToUseVoiceActivationWhenDeviceIsLocked:
                    return (RegistryHive.CurrentUser, MvaConsts.VoiceActivationAllAppsKeyPath, MvaConsts.AgentActivationOnLockScreenEnabledValueName, false);
                case PrivacySetting.AppVoiceActivation:
                    return (RegistryHive.CurrentUser, appVoiceActivationKeyPath, MvaConsts.AgentActivationEnabledValueName, false);
                // Of the enum members only AppVoiceActivationWhenDeviceIsLocked reaches here, and
                // any undefined value maps to the same location.
                default:
                    return (RegistryHive.CurrentUser, appVoiceActivationKeyPath, MvaConsts.AgentActivationOnLockScreenEnabledValueName, false);
            }
        }

        #endregion
    }
}
