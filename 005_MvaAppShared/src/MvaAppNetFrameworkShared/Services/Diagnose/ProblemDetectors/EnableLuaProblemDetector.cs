/*
 * Reports a problem when the known registry handler says EnableLUA is off, and repairs it by
 * setting EnableLUA to true. After that repair, the detector reports that an OS restart is needed.
 */
namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public class EnableLuaProblemDetector : ProblemDetectorBase
    {
        private readonly IKnownRegsHandler _knownRegsHandler;

        public EnableLuaProblemDetector(IKnownRegsHandler knownRegsHandler)
        {
            _knownRegsHandler = knownRegsHandler;
        }

        public override string Name => "EnableLUA";

        public override bool IsOsRestartNeededAfterRepair => true;

        public override string[] GetErrors(ProblemDetectionContext context) =>
            _knownRegsHandler.EnableLUA ? new string[0] : new[] { "EnableLUA registry value is not set to 1" };

        public override void TryResolveProblem(ProblemDetectionContext context) => _knownRegsHandler.EnableLUA = true;
    }
}
