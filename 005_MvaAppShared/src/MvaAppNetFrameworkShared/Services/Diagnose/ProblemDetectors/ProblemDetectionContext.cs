using System.Collections.Generic;
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    /// <summary>
    /// What the current apps configuration window gathered for the problem detectors.
    /// </summary>
    public class ProblemDetectionContext
    {
        public AppConfigurationContext AppConfigurationContext { get; set; }

        public AudioDevice DefaultCaptureDevice { get; set; }

        public IEnumerable<Driver> Drivers { get; set; }

        public bool IsConfigValid { get; set; }
    }
}
