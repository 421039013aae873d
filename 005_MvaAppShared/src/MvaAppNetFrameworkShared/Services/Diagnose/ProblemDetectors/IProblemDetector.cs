namespace MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors
{
    public interface IProblemDetector
    {
        string Name { get; }

        bool ShouldBeOmmited(ProblemDetectionContext context);

        /// <summary>
        /// One message a problem found; empty when there is none.
        /// </summary>
        string[] GetErrors(ProblemDetectionContext context);

        bool CanResolveProblem { get; }

        void TryResolveProblem(ProblemDetectionContext context);

        bool IsOsRestartNeededAfterRepair { get; }

        bool IsAarServiceRestartNeededAfterRepair { get; }
    }
}
