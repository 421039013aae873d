/*
 * Runs every registered problem detector against a detection context, tries to repair what each
 * one reports, and exposes progress plus resolved and unresolved problem texts for a window to
 * bind to. ResolveProblems drives the loop; per detector, processProblemResolving attempts the fix
 * and updateResolvedOrNotResolvedProblems sorts the messages. Restart requests are collected in
 * ResolverOutput objects and acted on once all detectors have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.Diagnose;
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using MvaAppNetFrameworkShared.Services.WindowsServices;
using MvaAppShared.Logging;

namespace DorsaTo.ViewModels.Windows
{
    public class ProblemResolvingWindowViewModel : ViewModelBase, IProblemResolvingWindowViewModel
    {
        private readonly IProblemDetectorsCollection _problemDetectorsCollection;
        private readonly IAarServiceHandler _aarServiceHandler;
        private readonly IOsRestartService _osRestartService;

        private int _progressBarMaxValue;
        private int _progressBarValue;
        private IEnumerable<string> _notResolvedProblemsSource;
        private IEnumerable<string> _resolvedProblemsSource;

        /// <summary>
        /// Starts empty rather than null because the ProgressBarText setter calls Equals on the
        /// current value.
        /// </summary>
        private string _progressBarText = string.Empty;
        public ProblemResolvingWindowViewModel(ILoggerService loggerService, IProblemDetectorsCollection problemDetectorsCollection,
            IAarServiceHandler aarServiceHandler, IOsRestartService osRestartService) : base(loggerService)
        {
            _problemDetectorsCollection = problemDetectorsCollection;
            _aarServiceHandler = aarServiceHandler;
            _osRestartService = osRestartService;

            prepareInitialValues();
        }

        public IEnumerable<string> NotResolvedProblemsSource
        {
            get => _notResolvedProblemsSource;
            set
            {
                _notResolvedProblemsSource = value;
                onPropertyChanged(nameof(NotResolvedProblemsSource));
            }
        }

        public IEnumerable<string> ResolvedProblemsSource
        {
            get => _resolvedProblemsSource;
            set
            {
                _resolvedProblemsSource = value;
                onPropertyChanged(nameof(ResolvedProblemsSource));
            }
        }

        public int ProgressBarMaxValue
        {
            get => _progressBarMaxValue;
            private set
            {
                if (_progressBarMaxValue != value)
                {
                    _progressBarMaxValue = value;
                    onPropertyChanged();
                }
            }
        }

        public int ProgressBarValue
        {
            get => _progressBarValue;
            private set
            {
                if (_progressBarValue != value)
                {
                    _progressBarValue = value;
                    onPropertyChanged();
                }
            }
        }

        public string ProgressBarText
        {
            get => _progressBarText;
            set
            {
                if (!_progressBarText.Equals(value))
                {
                    _progressBarText = value;
                    onPropertyChanged(nameof(ProgressBarText));
                }
            }
        }

        /// <summary>
        /// A throw from any detector stops the loop, skips the restart handling and never sets
        /// "Processing finished"; the exception is only logged, at Raw severity.
        /// </summary>
        public void ResolveProblems(ProblemDetectionContext context)
        {
            try
            {
                // The maximum counts every detector, including those later omitted, so the bar
                // reaches its end exactly when the loop does.
                ProgressBarMaxValue = _problemDetectorsCollection.ProblemDetectors.Count();
                ProgressBarValue = 0;

                List<ResolverOutput> resolversOutput = new List<ResolverOutput>();
                foreach (IProblemDetector problemDetector in _problemDetectorsCollection.ProblemDetectors)
                {
                    // Advanced before the omission and error checks, so skipped detectors still
                    // count; with 4 detectors the text reads 1 / 4 through 4 / 4.
                    ProgressBarValue++;
                    ProgressBarText = $"Processing operation {ProgressBarValue} / {ProgressBarMaxValue}";

                    if (problemDetector.ShouldBeOmmited(context))
                    {
                        continue;
                    }

                    string[] problemsDetectedBeforeResolving = problemDetector.GetErrors(context);

                    // Detectors reporting no errors add no ResolverOutput and so can never request
                    // a restart.
                    if (!problemsDetectedBeforeResolving.Any())
                    {
                        continue;
                    }

                    resolversOutput.Add(processProblemResolving(problemDetector, context, problemsDetectedBeforeResolving));
                }
                ProgressBarText = "Processing finished";

                processRequiredRestarts(resolversOutput);
            }
            catch (Exception exception)
            {
                _loggerService.Log($"Exception during resolving problems: {exception}", MessageSeverity.Raw);
            }
        }

        private void processRequiredRestarts(IEnumerable<ResolverOutput> resolverOutputs)
        {
            // The OS prompt is shown only when some repair asks for it; if it returns true, the
            // AAR service restart is skipped. If it returns false, or no OS restart is needed, a
            // requested service restart still runs.
            if (resolverOutputs.Any(x => x.IsOsRestartNeededAfterRepair) && restartOs())
            {
                return;
            }

            if (resolverOutputs.Any(x => x.IsAarServiceRestartNeededAfterRepair))
            {
                restartAarService();
            }
        }

        private ResolverOutput processProblemResolving(IProblemDetector problemDetector, ProblemDetectionContext context,
            string[] problemsDetectedBeforeResolving)
        {
            ResolverOutput resolverOutput = new ResolverOutput();

            // Detectors that cannot resolve leave both restart flags at their default false.
            if (problemDetector.CanResolveProblem)
            {
                problemDetector.TryResolveProblem(context);
                resolverOutput.IsOsRestartNeededAfterRepair = problemDetector.IsOsRestartNeededAfterRepair;
                resolverOutput.IsAarServiceRestartNeededAfterRepair = problemDetector.IsAarServiceRestartNeededAfterRepair;
            }

            updateResolvedOrNotResolvedProblems(problemDetector, context, problemsDetectedBeforeResolving);

            return resolverOutput;
        }

        private void updateResolvedOrNotResolvedProblems(IProblemDetector problemDetector, ProblemDetectionContext context, string[] problemsDetectedBeforeResolving)
        {
            if (!problemDetector.CanResolveProblem)
            {
                // Without a resolver, every error found is reported as unresolved, unchanged.
                NotResolvedProblemsSource = NotResolvedProblemsSource.Concat(problemsDetectedBeforeResolving);
                return;
            }

            // Errors are queried again after the repair attempt; e.g. before {A, B} and after {B}
            // puts A in the resolved list and B in the unresolved one.
            string[] problemsDetectedAfterResolving = problemDetector.GetErrors(context);
            NotResolvedProblemsSource = NotResolvedProblemsSource.Concat(problemsDetectedAfterResolving);

            // Except works as a set difference, so repeated messages appear once, and errors that
            // only show up after the repair land only in the unresolved list.
            ResolvedProblemsSource = ResolvedProblemsSource.Concat(problemsDetectedBeforeResolving.Except(problemsDetectedAfterResolving));
        }

        private bool restartOs()
        {
            // On yes, the OS restarts 10 seconds later.
            return _osRestartService.ShowRestartOsWindow("At least of processed problems resolvers requires OS restart, do you want to do it now?", "OS restart required", 10);
        }

        private void restartAarService()
        {
            // The service is restarted with a 15-second span only when the handler reports it
            // available; otherwise the failure is logged as an error.
            if (_aarServiceHandler.IsServiceAvailable)
            {
                _aarServiceHandler.Service.Restart(TimeSpan.FromSeconds(15));
                return;
            }

            _loggerService.Log("Cannot restart AAR Service after auto-repair. Service is unavailable!", MessageSeverity.Error);
        }

        private void prepareInitialValues()
        {
            // Concat needs non-null sources, so the lists start as empty arrays; assigning through
            // the properties also calls onPropertyChanged.
            NotResolvedProblemsSource = new string[0];
            ResolvedProblemsSource = new string[0];
        }

        /// <summary>
        /// Restart requests of a single detector, gathered so the restarts happen once after all
        /// detectors have run.
        /// </summary>
        private class ResolverOutput
        {
            public bool IsAarServiceRestartNeededAfterRepair { get; set; }
            public bool IsOsRestartNeededAfterRepair { get; set; }
        }
    }
}
