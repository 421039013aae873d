/*
 * Backs the diagnostics view with the names of the problem detectors and dump collectors and with
 * two commands. Problem resolving disables the UI and opens a configuration window. Only if that
 * configuration ends valid does it open a resolving window, and the UI stays disabled until the
 * last of these windows closes. Dump collection writes a timestamped zip to the desktop while the
 * shared command wrapper keeps the UI disabled. Both actions run on worker tasks, so window
 * creation is sent to the application dispatcher.
 */
using MvaAppNetFrameworkShared.Services.Diagnose;
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using MvaAppNetFrameworkShared.Services;
using MvaAppShared;
using MvaAppShared.Logging;
using DorsaTo.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public class DiagnoseViewModel :
        ViewModelBase,
        IDiagnoseViewModel
    {
        #region Private fields

        private readonly IProblemDetectorsCollection _problemDetectorsCollection;
        private readonly IDumpCollectorService _dumpCollectorService;
        private readonly IOsInfo _osInfo;
        private readonly ITimeService _timeService;

        private IEnumerable<string> _listOfProblemsToResolveSource;
        private  IEnumerable<string> _listOfDumpsSource;

        #endregion

        #region Constructors

        public DiagnoseViewModel(
            ILoggerService loggerService,
            IProblemDetectorsCollection problemDetectorsCollection,
            IDumpCollectorService dumpCollectorService,
            IOsInfo osInfo,
            ITimeService timeService)
            :base(loggerService)
        {
            _problemDetectorsCollection = problemDetectorsCollection;
            _dumpCollectorService = dumpCollectorService;
            _osInfo = osInfo;
            _timeService = timeService;
            // The lists are filled before the commands are built. IsUIEnabled is set last, and its
            // setter raises a change for every property, so the view refreshes everything once.
            setInitialValues();
            prepareCommands();
            IsUIEnabled = true;
        }

        #endregion

        #region Public properties

        public ICommand RunProblemsResolving { get; private set; }

        public ICommand CollectDumps { get; private set; }

        public IEnumerable<string> ListOfProblemsToResolveSource
        {
            get
            {
                return _listOfProblemsToResolveSource;
            }
            private set
            {
                // The comparison is by reference, not by content, so only assigning a different
                // sequence object raises the change.
                if(value != _listOfProblemsToResolveSource)
                {
                    _listOfProblemsToResolveSource = value;
                    onPropertyChanged("ListOfProblemsToResolveSource");
                }
            }
        }

        public IEnumerable<string> ListOfDumpsSource
        {
            get
            {
                return _listOfDumpsSource;
            }
            private set
            {
                if (value != _listOfDumpsSource)
                {
                    _listOfDumpsSource = value;
                    onPropertyChanged("ListOfDumpsSource");
                }
            }
        }


        #endregion

        #region Private methods

        private void setInitialValues()
        {
            // Read once, at construction. Nothing in this class reloads the names later.
            ListOfProblemsToResolveSource = _problemDetectorsCollection.ProblemDetectorsNames;
            ListOfDumpsSource = _dumpCollectorService.DumpCollectorsNames;
        }

        private void prepareCommands()
        {
            RunProblemsResolving = createRunProblemsResolvingCommand();
            CollectDumps = createCollectDumpsCommand();
        }

        private ICommand createRunProblemsResolvingCommand()
        {
            // Uses the non-blocking wrapper, so IsUIEnabled is handled by hand here and in the two
            // Closed handlers instead of by the command wrapper.
            return createCleanCommand(
               "Problems resolving",
               () =>
               {
                   // This runs on a thread-pool task started by DorsaToCommand, so creating and
                   // showing windows is marshalled to the UI dispatcher.
                   IsUIEnabled = false;
                   // The same context instance is captured by the Closed handler, which reads
                   // IsConfigValid from it and hands it on to the resolving window.
                   var problemContext = new ProblemDetectionContext();

                   Application.Current.Dispatcher.Invoke(() =>
                   {
                       var currentAppsConfigWindow = new CurrentAppsConfigWindow(problemContext);
                       currentAppsConfigWindow.Show();

                       // Subscribed inside the same dispatcher delegate that showed the window, so
                       // the handler is attached before the UI thread can process a close.
                       currentAppsConfigWindow.Closed += (sender, args) =>
                       {
                           currentAppsConfigWindowClosed(
                               sender,
                               args,
                               problemContext);
                       };
                   });
               });
        }

        /// <summary>
        /// Runs on the UI thread as a Closed handler, so the Dispatcher.Invoke inside runs its
        /// delegate directly on that same thread.
        /// </summary>
        private void currentAppsConfigWindowClosed(object sender, System.EventArgs e, ProblemDetectionContext context)
        {
            // A valid configuration passes control to the resolving window, whose Closed handler
            // re-enables the UI. Otherwise the flow ends here and the UI is re-enabled at once.
            if (context.IsConfigValid)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var problemResolvingWindow = new ProblemResolvingWindow(context);
                    problemResolvingWindow.Show();
                    problemResolvingWindow.Closed += problemResolvingWindowClosed;
                });
            }
            else
            {
                IsUIEnabled = true;
            }
        }

        private void problemResolvingWindowClosed(object sender, System.EventArgs e)
        {
            IsUIEnabled = true;
        }

        private ICommand createCollectDumpsCommand()
        {
            // Uses the blocking wrapper, which disables the UI for the whole call and logs as
            // Critical any exception, including one that comes out of the dump task.
            return createCommand(
                "Collect dumps",
                () =>
                {
                    MessageBox.Show("Collecting dumps may take a while. Please do not close application until next message box is shown");
                    // The pattern gives names such as
                    // Mva_Dumps_<year>_<month>_<day>__<hour>_<minute>_<second>.zip, with
                    // zero-padded fields and 24-hour time. Two runs started in the same second
                    // would get the same path.
                    string dumpfilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), $"Mva_Dumps_{_timeService.DateTimeNow:yyyy_MM_dd__HH_mm_ss}.zip");
                    // Wait blocks the worker task until collection ends, so the next message box
                    // reports a finished file. A failure comes out as an AggregateException and is
                    // caught by createCommand.
                    _dumpCollectorService.CollectDumpsAsync(dumpfilePath).Wait();
                    MessageBox.Show("Collecting dumps finished. Dump file path: " + dumpfilePath);
                });
        }

        #endregion
    }
}
