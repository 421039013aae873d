/*
 * Error codes used across the installer, grouped by the component prefix before the underscore.
 * Some members carry attributes: ResourceKey attaches a key for a user-facing message, and Warning
 * tags a code as a warning, optionally naming a data template for showing it.
 */
using Interfaces.Core.Inf;

namespace Interfaces.Core
{
    public enum InternalErrorCode
    {
        /// <summary>
        /// Unknown is 0, so a default or uninitialized InternalErrorCode reads as Unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Values are implicit and sequential, so inserting or reordering a member renumbers every
        /// member after it; any code that stores or compares the numbers would then read different
        /// values.
        /// </summary>
        CommandLineParser_InsufficientNumberOfParameters,
        CommandLineParser_InvalidPath,
        CommandLineParser_NoFileNameInPath,
        CommandLineParser_ValidationFailed,
        CommandLineParser_MissingArgument,

        DriverRepository_DriverExtractFailed,
        DriverInstaller_DriverInstallFailed,
        InfParser_ReadingFileFailed,

        InfParser_TextToParseNullOrEmpty,
        InfParser_SectionNotFound,
        InfParser_SectionNameNullOrEmpty,
        InfParser_DriverVersionLineNullOrEmpty,
        InfParser_DriverVersionParseFailed,
        InfParser_DriverVersionDateParseFailed,
        InfParser_ManufacturerSectionLineNullOrEmpty,
        InfParser_CatalogFileEntryNotFound,
        InfParser_ClassGuidEntryNotFound,
        InfParser_ArgumentIsNull,
        InfParser_DeviceClassEntryNotFound,
        InfParser_TargetOsVersionNotRecognized,

        InfDocument_InvalidAccess,
        InfDocument_InfNotExist,

        EmbeddedResourceExtractor_UnableToGetEntryAssembly,
        EmbeddedResourceExtractor_ExtractingEmbeddedResourceFailed,
        CimHelper_CreatingCimSessionFailed,
        CimHelper_EnumerationFailed,

        /// <summary>
        /// The attribute only stores the key string, so any code that needs it must read it by
        /// reflection on this enum field.
        /// </summary>
        [ResourceKey("ERROR_INVOKING_RESTART_FAILED")]
        CimHelper_RestartFailed,

        SecureDirectory_CreatingTempDirFailed,
        SecureDirectory_CreatingSecureDirFailed,

        DriverInjector_CreatingDismSessionFailed,
        DriverInjector_DriverInjectionFailed,

        [ResourceKey("ERROR_RAID_SWITCH_FAILED")]
        Setup_RaidSwitchFailed,
        [ResourceKey("ERROR_PLATFORM_NOT_SUPPORTED")]
        Setup_PlatformNotSupported,
        Setup_InstallationFailed,

        [ResourceKey("ERROR_DOWNGRADE_NOT_ALLOWED")]
        Setup_DowngradeNotAllowed,
        [ResourceKey("ERROR_OS_NOT_SUPPORTED")]
        Setup_OsNotSupported,
        Setup_DriverNotExtracted,
        Setup_InfDocumentNotLoaded,
        Setup_PlatformSupportNotEvaluated,
        Setup_Eula_Not_Accepted,

        UefiManager_UnableToGetRstConfig,
        UefiManager_UnableToSetRstConfig,
        UefiManager_WindowsBootManagerNotFound,
        UefiManager_SetPrivilegeFailed,

        [ResourceKey("ERROR_BIOS_NOT_SUPPORTED")]
        RaidSwitch_BiosNotSupported,
        RaidSwitch_SettingWindowsBootManagerFirstFailed,
        RaidSwitch_AhciControllerNotFound,
        RaidSwitch_FailedToSetSafeBootMode,

        DependencyCreation_SetupProcedureNotFound,
        SystemApi_UnexpectedErrorCodeReturned,
        SystemApi_UnexpectedEnumValue,

        SetupProcedure_UnexpectedSetupMode,
        SetupProcedure_BaseDriverNotSelected,
        /// <summary>
        /// The string passed to Warning becomes its ResourceKey, so HasUserMessage is true for this
        /// code.
        /// </summary>
        [Warning("DriverInjectionFailedDataTemplate")]
        SetupProcedure_DriverInjectionFailed,
        /// <summary>
        /// Warning without an argument leaves ResourceKey null, so HasUserMessage is false for this
        /// code.
        /// </summary>
        [Warning]
        SetupProcedure_SystemBatteryRegistrySettingFailed,

        [Warning("HsaInstallationFailedDataTemplate")]
        SetupProcedure_HsaInstallationFailed,
        [Warning]
        SetupProcedure_PinningInstallationFailed,
        [Warning]
        SetupProcedure_MupComponentRegistrySettingFailed,
        [Warning]
        SetupProcedure_LegacySoftwareUninstallFailed,
    }
}
