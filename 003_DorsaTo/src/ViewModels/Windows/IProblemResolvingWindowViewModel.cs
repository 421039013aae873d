/*
 * Window view model for resolving problems: ResolveProblems takes a context, and the view reads
 * lists of resolved and unresolved problems and progress bar state.
 */
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using System.Collections.Generic;

namespace DorsaTo.ViewModels.Windows
{
    public interface IProblemResolvingWindowViewModel : IViewModelBase
    {
        void ResolveProblems(ProblemDetectionContext context);

        IEnumerable<string> NotResolvedProblemsSource { get; }
        IEnumerable<string> ResolvedProblemsSource { get; }

        /// <summary>
        /// Progress is exposed as get-only integer maximum and current values plus a text, for the
        /// view to read.
        /// </summary>
        int ProgressBarMaxValue { get; }
        int ProgressBarValue { get; }

        string ProgressBarText { get; }
    }
}
