/*
 * Exposes a fixed set of problem detectors together with their display names.
 */
using System.Collections.Generic;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public interface IProblemDetectorsCollection
    {
        IEnumerable<IProblemDetector> ProblemDetectors { get; }

        IEnumerable<string> ProblemDetectorsNames { get; }
    }
}
