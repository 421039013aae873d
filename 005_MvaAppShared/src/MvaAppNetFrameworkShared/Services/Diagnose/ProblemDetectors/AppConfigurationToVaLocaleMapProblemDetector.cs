/*
 * Checks that the culture of each configured test app model is in the voice activation locale map.
 * On repair it adds the missing cultures, after which the AAR service needs a restart.
 * ShouldBeOmmited returns true when usesProductionApps does.
 */
using System.Globalization;
using System.Linq;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    /// <summary>
    /// The test apps' languages must be in the voice activation locale map.
    /// </summary>
    public class AppConfigurationToVaLocaleMapProblemDetector : ProblemDetectorBase
    {
        private readonly IVaLocaleMapService _vaLocaleMapService;

        public AppConfigurationToVaLocaleMapProblemDetector(IVaLocaleMapService vaLocaleMapService)
        {
            _vaLocaleMapService = vaLocaleMapService;
        }

        public override string Name => "Test apps languages in the voice activation locale map";

        public override bool IsAarServiceRestartNeededAfterRepair => true;

        public override bool ShouldBeOmmited(ProblemDetectionContext context) => usesProductionApps(context);

        public override string[] GetErrors(ProblemDetectionContext context) =>
            getMissingLocales(context).Select(x => $"Language {x.Name} is not in the voice activation locale map").ToArray();

        /// <summary>
        /// The missing list is computed again here, so locales added since GetErrors ran are not
        /// added a second time.
        /// </summary>
        public override void TryResolveProblem(ProblemDetectionContext context)
        {
            foreach (var cultureInfo in getMissingLocales(context))
            {
                _vaLocaleMapService.AddLocale(cultureInfo);
            }
        }

        /// <summary>
        /// Apps without a model or culture are dropped. Distinct merges apps that share a culture,
        /// so two apps in en-US give one error and one AddLocale call.
        /// </summary>
        private CultureInfo[] getMissingLocales(ProblemDetectionContext context) =>
            getAppsConfiguration(context)
                .Select(x => x.Model?.CultureInfo)
                .Where(x => x != null)
                .Distinct()
                .Where(x => !_vaLocaleMapService.ContainsLocale(x))
                .ToArray();
    }
}
