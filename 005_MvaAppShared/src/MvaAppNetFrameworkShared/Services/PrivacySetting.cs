namespace MvaAppNetFrameworkShared.Services
{
    /// <summary>
    /// The microphone and voice activation privacy settings. The App* settings are per app.
    /// </summary>
    public enum PrivacySetting
    {
        MicrophoneAccessForThisDevice,
        AllowAppsToAccessYourMicrophone,
        AllowAppMicrophonePrivacyAccess,
        AllowAppsToUseVoiceActivation,
        AllowAppsToUseVoiceActivationWhenDeviceIsLocked,
        AppVoiceActivation,
        AppVoiceActivationWhenDeviceIsLocked
    }
}
