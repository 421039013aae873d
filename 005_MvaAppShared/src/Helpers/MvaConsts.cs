using System;
using System.IO;

namespace MvaAppShared.Helpers
{
    /// <summary>
    /// The paths, names, formats and data the MVA services use. Registry paths are relative,
    /// opened under the hive named beside them.
    /// </summary>
    public static class MvaConsts
    {
        #region Apps

        public const string CortanaPackageFamilyName = "Microsoft.549981C3F5F10_8wekyb3d8bbwe";
        public const string MvaApplicationOnePackageFamilyName = "MvaApplicationOne";
        public const string MvaApplicationTwoPackageFamilyName = "MvaApplicationTwo";
        public const string MvaApplicationThreePackageFamilyName = "MvaApplicationThree";

        /// <summary>
        /// Languages offered for keyword activation (LCIDs).
        /// </summary>
        public static readonly int[] KeywordActivationLcids = { 1033, 2057, 3081, 4105, 16393, 1031, 1036, 3082, 1040, 1041, 2052, 1046 };

        /// <summary>
        /// The keyword activation models (display name, model GUID) the test apps can use.
        /// </summary>
        public static readonly (string DisplayName, string Guid)[] KeywordActivationModels =
        {
            ("Alexa", "{702ceac5-2f43-4231-8504-e7bbd998970f}"),
            ("Computer", "{85b9442f-d3b6-491b-8fcf-f36847f70ce1}"),
            ("Hey Computer", "{82138f07-f977-4d0a-a99a-efb618cfabac}"),
            ("Hey Assistant", "{1e91c629-5d63-4956-a22c-3f25921a6a5b}")
        };

        public static readonly (string DisplayName, string Guid)[] CortanaKeywordActivationModels =
        {
            ("Cortana", "{7e2c3393-9beb-4a9f-9d3b-b688799886bf}"),
            ("Hey Cortana", "{dbcee83a-17c7-4b55-83b5-1c0ed2278ff1}")
        };

        #endregion

        #region AAR configuration

        /// <summary>
        /// HKLM. DWORD ForceUseAarConfig: 1 makes AAR use the AAR config file.
        /// </summary>
        public const string ForceUseAarConfigKeyPath = RegistryConsts.VoiceActivationAccessKeyPath;
        public const string ForceUseAarConfigValueName = "ForceUseAarConfig";

        /// <summary>
        /// JSON: {"Apps":[{"PackageFamilyName":…,"ModelDisplayName":…,"ModelGuid":…,"Lcid":…}]}.
        /// </summary>
        public static readonly string AarConfigFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "MVA", "AarConfig.json");

        #endregion

        #region Windows services

        public const string AarServiceNamePrefix = "AarSvc_";
        public const string AarServiceFriendlyName = "AAR Service";
        public const string IntelAudioServiceName = "IntelAudioService";
        public const string IntelAudioServiceFriendlyName = "Intel Audio Service";
        public const int ServiceStatusPollingIntervalMs = 500;

        #endregion

        #region Logs

        /// <summary>
        /// HKLM RegistryConsts.IntelKeywordDetectorAdapter, DWORD 1/0.
        /// </summary>
        public const string IntelKeywordDetectorAdapterLoggingValueName = "EnableLogging";
        public static readonly string IntelKeywordDetectorAdapterLogsDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "KeywordDetectorAdapter", "Logs");

        /// <summary>
        /// HKLM RegistryConsts.OedParameters, DWORD 1/0.
        /// </summary>
        public const string SecondStageRawDumpsValueName = "EnableSecondStageRawDumps";
        public static readonly string SecondStageRawDumpsDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "IntcOED", "Dumps");

        #endregion

        #region Privacy settings

        /// <summary>
        /// String value "Value", "Allow" or "Deny": HKLM for this device, HKCU for all apps,
        /// HKCU subkey named by the package family name for one app.
        /// </summary>
        public const string MicrophoneConsentStoreKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone";
        public const string ConsentValueName = "Value";
        public const string ConsentAllow = "Allow";
        public const string ConsentDeny = "Deny";

        /// <summary>
        /// HKCU, DWORD 1/0 values AgentActivationEnabled and AgentActivationOnLockScreenEnabled:
        /// for all apps under UserPreferenceForAllApps, for one app under UserPreferenceForApps\{package family name}.
        /// </summary>
        public const string VoiceActivationAllAppsKeyPath = RegistryConsts.VoiceActivationAccessKeyPath + @"\UserPreferenceForAllApps";
        public const string VoiceActivationAppKeyPathFormat = RegistryConsts.VoiceActivationAccessKeyPath + @"\UserPreferenceForApps\{0}";
        public const string AgentActivationEnabledValueName = "AgentActivationEnabled";
        public const string AgentActivationOnLockScreenEnabledValueName = "AgentActivationOnLockScreenEnabled";

        #endregion

        #region Voice activation locale map, APOs

        /// <summary>
        /// HKLM; one DWORD value a locale: name = culture name (en-US), data = LCID.
        /// </summary>
        public const string VaLocaleMapKeyPath = RegistryConsts.VoiceActivationAccessKeyPath + @"\LocaleMap";

        /// <summary>
        /// HKLM; one subkey a registered APO, named by its CLSID, with a string FriendlyName. The
        /// Intel MVA APOs are those whose FriendlyName contains MvaApoFriendlyNamePart.
        /// </summary>
        public const string AudioProcessingObjectsKeyPath = @"SOFTWARE\Classes\AudioEngine\AudioProcessingObjects";
        public const string MvaApoFriendlyNamePart = "Intel";

        /// <summary>
        /// Under RegistryConsts.CaptureMMDevices\{endpoint GUID}: the APO CLSIDs set on the endpoint.
        /// </summary>
        public const string FxPropertiesKeyName = "FxProperties";

        #endregion

        #region Programs

        public const string PnpUtilFileName = "pnputil";
        public const string PnpUtilEnumDriversArguments = "/enum-drivers";
        public const string ShutdownFileName = "shutdown";
        public const string ShutdownRestartArgumentsFormat = "/r /t {0}";

        #endregion

        #region Diagnose

        /// <summary>
        /// The original name of the Intel MVA extension driver's INF, as pnputil lists it.
        /// </summary>
        public const string IntelMvaExtensionInfName = "intcmvaext.inf";

        /// <summary>
        /// %windir%\INF: the installed INFs (oemNN.inf) and the SetupAPI driver installation logs.
        /// </summary>
        public static readonly string InfDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "INF");
        public static readonly string[] DriversInstallationLogFileNames = { "setupapi.dev.log", "setupapi.app.log" };

        /// <summary>
        /// The MVA apps' logs: %LOCALAPPDATA%\Packages\{package family name}\LocalState.
        /// </summary>
        public static readonly string AppPackagesDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages");
        public const string AppLogsFolderName = "LocalState";

        /// <summary>
        /// HKLM; the OneSettings data for speech and voice activation, exported as a whole.
        /// </summary>
        public const string OneSettingsKeyPath = @"SOFTWARE\Microsoft\Speech_OneCore\Settings\OneSettings";

        /// <summary>
        /// HKLM; string value Version: the platform's BKC (best known configuration) version.
        /// </summary>
        public const string BkcKeyPath = @"SOFTWARE\Intel\BKC";
        public const string BkcVersionValueName = "Version";

        #endregion
    }
}
