/*
 * Finds privacy settings that deny access, pairing each device-wide setting with no app and each
 * per-app setting with every configured test app, then reports or enables them. Detection and
 * repair share one query, so repair touches only the settings that are denied at that moment. It
 * asks to be omitted when production apps are in use.
 */
using System.Collections.Generic;
using System.Linq;
using MvaAppApiShared.Info;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    /// <summary>
    /// Every microphone and voice activation privacy setting must allow the configured test apps.
    /// </summary>
    public class TestAppsPrivacySettingsProblemDetector : ProblemDetectorBase
    {
        private static readonly PrivacySetting[] DeviceSettings =
        {
            PrivacySetting.MicrophoneAccessForThisDevice,
            PrivacySetting.AllowAppsToAccessYourMicrophone,
            PrivacySetting.AllowAppsToUseVoiceActivation,
            PrivacySetting.AllowAppsToUseVoiceActivationWhenDeviceIsLocked
        };

        private static readonly PrivacySetting[] AppSettings =
        {
            PrivacySetting.AllowAppMicrophonePrivacyAccess,
            PrivacySetting.AppVoiceActivation,
            PrivacySetting.AppVoiceActivationWhenDeviceIsLocked
        };

        private readonly IPrivacySettingsService _privacySettingsService;

        public TestAppsPrivacySettingsProblemDetector(IPrivacySettingsService privacySettingsService)
        {
            _privacySettingsService = privacySettingsService;
        }

        public override string Name => "Test apps privacy settings";

        public override bool ShouldBeOmmited(ProblemDetectionContext context) => usesProductionApps(context);

        public override string[] GetErrors(ProblemDetectionContext context) =>
            getDeniedSettings(context).Select(x => x.App == null ? $"{x.Setting} is not allowed" : $"{x.Setting} is not allowed for {x.App.ApplicationName}").ToArray();

        public override void TryResolveProblem(ProblemDetectionContext context)
        {
            foreach (var (setting, app) in getDeniedSettings(context))
            {
                // A null app passes a null package family name, which the device-wide settings
                // ignore.
                _privacySettingsService.SetAllowed(setting, true, app?.PackageFamilyName);
            }
        }

        /// <summary>
        /// Builds the pairs: 4 device settings with a null app, then 3 settings for each configured
        /// application that is an MvaAppInfoBase (OfType also drops null applications). With two
        /// apps that is 4 + 6 = 10 registry checks, evaluated once per call by ToArray.
        /// </summary>
        private IEnumerable<(PrivacySetting Setting, MvaAppInfoBase App)> getDeniedSettings(ProblemDetectionContext context) =>
            DeviceSettings.Select(x => (x, (MvaAppInfoBase)null))
                .Concat(getAppsConfiguration(context).Select(x => x.Application).OfType<MvaAppInfoBase>()
                    .SelectMany(app => AppSettings.Select(x => (x, app))))
                .Where(x => !_privacySettingsService.IsAllowed(x.Item1, x.Item2?.PackageFamilyName))
                .ToArray();
    }
}
