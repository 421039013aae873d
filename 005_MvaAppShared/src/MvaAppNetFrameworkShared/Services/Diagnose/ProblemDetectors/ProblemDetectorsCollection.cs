using System.Collections.Generic;
using System.Linq;

namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public class ProblemDetectorsCollection : IProblemDetectorsCollection
    {
        public ProblemDetectorsCollection(IEnumerable<IProblemDetector> problemDetectors)
        {
            // The injected collection is lazy and would build new detectors on every enumeration.
            ProblemDetectors = problemDetectors.ToArray();
        }

        public IEnumerable<IProblemDetector> ProblemDetectors { get; private set; }

        public IEnumerable<string> ProblemDetectorsNames => ProblemDetectors.Select(x => x.Name).ToArray();
    }
}
