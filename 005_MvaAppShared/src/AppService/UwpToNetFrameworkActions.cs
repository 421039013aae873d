/*
 * Lists the action identifiers for messages sent from the UWP side to the .NET Framework side. The
 * Get members read a status, and the Update members change the matching setting or access.
 */
namespace MvaAppShared.AppService
{
    /// <summary>
    /// Members take their values from their position, so inserting or reordering members shifts the
    /// value of every later member.
    /// </summary>
    public enum UwpToNetFrameworkActions
    {
        GetCurrentKeywordActivationModel,
        GetIsAarConfigUseForced,
        GetIsAarServiceRunning,
        GetMicrophoneAccessForThisDeviceStatus,
        GetAllowAppsToAccessYourMicrophoneStatus,
        GetAllowAppMicrophonePrivacyAccessStatus,
        GetAllowAppsToUseVoiceActivationStatus,
        GetAllowAppsToUseVoiceActivationWhenDeviceIsLockedStatus,
        GetAppVoiceActivationStatus,
        GetAppVoiceActivationWhenDeviceIsLockedStatus,
        UpdateMicrophoneAccessForThisDevice,
        UpdateAllowAppsToAccessYourMicrophone,
        UpdateAllowAppMicrophonePrivacyAccess,
        UpdateAllowAppsToUseVoiceActivationPrivacySettings,
        UpdateAllowAppsToUseVoiceActivationWhenDeviceIsLockedPrivacySettings,
        UpdateVoiceActivationCapabilityAccess,
        UpdateVoiceActivationWhenDeviceIsLockedAccess
    }
}
