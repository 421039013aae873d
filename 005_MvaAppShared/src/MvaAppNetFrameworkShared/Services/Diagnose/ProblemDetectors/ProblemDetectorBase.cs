/*
 * Gives problem detectors default behaviour: resolvable, no restarts needed, never omitted, and a
 * repair that does nothing, so subclasses override only what differs. Two helpers read the
 * context's app configuration and treat a missing configuration as production apps and as an empty
 * app list.
 */
using System.Collections.Generic;
using System.Linq;
using MvaAppApiShared.Settings;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public abstract class ProblemDetectorBase : IProblemDetector
    {
        public abstract string Name { get; }

        public virtual bool CanResolveProblem => true;

        public virtual bool IsOsRestartNeededAfterRepair => false;

        public virtual bool IsAarServiceRestartNeededAfterRepair => false;

        public virtual bool ShouldBeOmmited(ProblemDetectionContext context) => false;

        public abstract string[] GetErrors(ProblemDetectionContext context);

        public virtual void TryResolveProblem(ProblemDetectionContext context)
        {
        }

        /// <summary>
        /// True unless the context holds a test apps configuration.
        /// </summary>
        protected static bool usesProductionApps(ProblemDetectionContext context) =>
            context.AppConfigurationContext?.UseProductionApps != false;

        /// <summary>
        /// Never returns null, so callers can enumerate the result without checks.
        /// </summary>
        protected static IEnumerable<MvaAppConfiguration> getAppsConfiguration(ProblemDetectionContext context) =>
            context.AppConfigurationContext?.AppsConfiguration ?? Enumerable.Empty<MvaAppConfiguration>();
    }
}
