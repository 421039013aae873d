/*
 * Reports one error when no driver package in the context has the Intel MVA extension INF as its
 * original name, compared case-insensitively.
 */
using System;
using System.Linq;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public class IntelMvaExtensionNotInstalledProblemDetector : ProblemDetectorBase
    {
        public override string Name => "Intel MVA extension";

        /// <summary>
        /// Installing a driver is left to the user.
        /// </summary>
        public override bool CanResolveProblem => false;

        /// <summary>
        /// A null Drivers list makes the comparison false, so it counts as not installed.
        /// </summary>
        public override string[] GetErrors(ProblemDetectionContext context) =>
            context.Drivers?.Any(x => string.Equals(x.OriginalName, MvaConsts.IntelMvaExtensionInfName, StringComparison.OrdinalIgnoreCase)) == true
                ? new string[0]
                : new[] { $"Intel MVA extension ({MvaConsts.IntelMvaExtensionInfName}) is not installed" };
    }
}
