/*
 * Checks that every configured test app uses the same culture and asks to be omitted when
 * production apps are in use. Repair rewrites the configuration through the apps config service
 * and needs the AAR service restarted afterwards. The context then gets the configuration read
 * back, so a later GetErrors call sees what was actually written.
 */
using System.Linq;
using MvaAppApiShared.Settings;
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    /// <summary>
    /// All test apps must listen in one language.
    /// </summary>
    public class TestAppsLanguagesConfigurationProblemDetector : ProblemDetectorBase
    {
        private readonly IAppsConfigService _appsConfigService;

        public TestAppsLanguagesConfigurationProblemDetector(IAppsConfigService appsConfigService)
        {
            _appsConfigService = appsConfigService;
        }

        public override string Name => "Test apps languages configuration";

        public override bool IsAarServiceRestartNeededAfterRepair => true;

        public override bool ShouldBeOmmited(ProblemDetectionContext context) => usesProductionApps(context);

        public override string[] GetErrors(ProblemDetectionContext context)
        {
            // Apps without a model or culture contribute null, which counts as one distinct
            // language; for example en-US, en-US and de-DE give two entries and one error.
            var languages = getAppsConfiguration(context).Select(x => x.Model?.CultureInfo?.Name).Distinct().ToArray();
            return languages.Length > 1
                ? new[] { $"Test apps use different languages: {string.Join(", ", languages)}" }
                : new string[0];
        }

        /// <summary>
        /// Gives every app the first app's language and reads the written configuration back.
        /// </summary>
        public override void TryResolveProblem(ProblemDetectionContext context)
        {
            var appsConfiguration = getAppsConfiguration(context).ToArray();
            var cultureInfo = appsConfiguration.First().Model.CultureInfo;
            // Each app keeps its application, display name and GUID and only the culture changes;
            // UseProductionApps stays false, so the service writes the AAR config file.
            _appsConfigService.SetupNewConfiguration(new AppConfigurationContext()
            {
                UseProductionApps = false,
                AppsConfiguration = appsConfiguration.Select(x => new MvaAppConfiguration()
                {
                    Application = x.Application,
                    Model = new KeywordActivationModel() { DisplayName = x.Model.DisplayName, Guid = x.Model.Guid, CultureInfo = cultureInfo }
                }).ToList()
            });
            context.AppConfigurationContext = _appsConfigService.GetAppsConfiguration();
        }
    }
}
