/*
 * Holds registry key paths as constants so callers can open those keys by name.
 */
namespace MvaAppShared.Helpers
{
    /// <summary>
    /// The paths carry no hive prefix, so each caller chooses the root key. The SOFTWARE and SYSTEM
    /// paths sit under HKEY_LOCAL_MACHINE.
    /// </summary>
    public class RegistryConsts
    {
        public const string SignalDetectionConfigurationsKeyPath = @"SOFTWARE\Microsoft\Speech_OneCore\Settings\VoiceActivation\SignalDetectionConfigurations";
        public const string VoiceActivationAccessKeyPath = @"SOFTWARE\Microsoft\Speech_OneCore\Settings\VoiceActivation";
        public const string IntelKeywordDetectorAdapter = @"SOFTWARE\Intel\KeywordDetectorAdapter";
        /// <summary>
        /// This is the key path only. The caller supplies the value name.
        /// </summary>
        public const string EnableLuaKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
        public const string IntelAudioService = @"SYSTEM\CurrentControlSet\Services\IntelAudioService";
        public const string IoctlInterfaceParameters = @"SYSTEM\CurrentControlSet\Control\DeviceClasses\{d562b888-cf36-4c54-841d-10ff7bff4f60}";
        public const string CaptureMMDevices = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture";
        public const string OedParameters = @"SYSTEM\CurrentControlSet\Services\IntcOED\Parameters";
    }
}
