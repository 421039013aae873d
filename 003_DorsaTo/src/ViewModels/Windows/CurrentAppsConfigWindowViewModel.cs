/*
 * Backs the window where the user reviews the current apps configuration before problem detection.
 * Initialize stores the shared detection context and triggers the configuration view model's load
 * command. Both buttons then refill that context with fresh apps configuration, default microphone
 * and drivers, and ask the window to close through CloseWindowButtonPressed.
 */
using System;
using System.Windows.Input;
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using MvaAppShared.Logging;
using DorsaTo.Logger;

namespace DorsaTo.ViewModels.Windows
{
    public class CurrentAppsConfigWindowViewModel : ViewModelBase, ICurrentAppsConfigWindowViewModel
    {
        private readonly IAppsConfigurationViewModel _appsConfigurationViewModel;
        private readonly IAppsConfigService _appsConfigService;
        private readonly IAudioDevicesEnumerator _audioDevicesEnumerator;
        private readonly IDriversService _driversService;

        private ProblemDetectionContext _context;

        public CurrentAppsConfigWindowViewModel(ILoggerService loggerService,
            IAppsConfigurationViewModel appsConfigurationViewModel, IAppsConfigService appsConfigService,
            IAudioDevicesEnumerator audioDevicesEnumerator, IDriversService driversService) : base(loggerService)
        {
            _appsConfigurationViewModel = appsConfigurationViewModel;
            _appsConfigService = appsConfigService;
            _audioDevicesEnumerator = audioDevicesEnumerator;
            _driversService = driversService;

            prepareCommands();
        }

        public ICommand ConfirmConfig { get; private set; }

        public ICommand Cancel { get; private set; }

        public EventHandler CloseWindowButtonPressed { get; set; }

        /// <summary>
        /// Must run before either command executes, since the commands write into the stored
        /// context.
        /// </summary>
        public void Initialize(ProblemDetectionContext context)
        {
            _context = context;

            // The load command runs only if it currently allows execution; otherwise it is skipped
            // without notice.
            if (_appsConfigurationViewModel.GetCurrentAppsConfig.CanExecute(null))
            {
                _appsConfigurationViewModel.GetCurrentAppsConfig.Execute(null);
            }
        }

        private void prepareCommands()
        {
            ConfirmConfig = createConfirmConfigCommand();
            Cancel = createCancelCommand();
        }

        private ICommand createConfirmConfigCommand()
        {
            return createCloseWindowCommand("Confirm config", true);
        }

        private ICommand createCancelCommand()
        {
            return createCloseWindowCommand("Cancel", false);
        }

        /// <summary>
        /// Confirm and Cancel share this action and differ only in the IsConfigValid flag they
        /// record; Cancel still snapshots configuration, microphone and drivers into the context.
        /// </summary>
        private ICommand createCloseWindowCommand(string commandName, bool isConfigValid)
        {
            return createCommand(commandName, () =>
            {
                _context.AppConfigurationContext = _appsConfigService.GetAppsConfiguration();
                _context.DefaultCaptureDevice = _audioDevicesEnumerator.GetDefaultMvaMicrophone();
                _context.Drivers = _driversService.GetDrivers();
                _context.IsConfigValid = isConfigValid;

                // A confirmed config with no default microphone is rejected: the error is logged
                // and the window is not asked to close, though the context already holds the new
                // values with IsConfigValid set to true.
                if (isConfigValid && _context.DefaultCaptureDevice == null)
                {
                    _loggerService.Log("No valid capture device!", MessageSeverity.Error);
                    return;
                }

                CloseWindowButtonPressed?.Invoke(this, new EventArgs());
            });
        }
    }
}
