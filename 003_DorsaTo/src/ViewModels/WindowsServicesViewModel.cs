/*
 * Offers start, stop and restart commands, status text and version text for two Windows services,
 * plus a flag for whether Aar config file use is forced. The constructor builds the commands,
 * seeds every property with a one-time read, and then keeps them current. Service statuses update
 * through each handler's ServiceStatusChanged event, and the forced flag updates through an
 * endless polling loop. Every property has a private setter that raises a change notification only
 * when the value really differs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using MvaAppNetFrameworkShared.Event;
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.WindowsServices;

using MvaAppShared;
using MvaAppShared.Logging;

namespace DorsaTo.ViewModels
{
    public class WindowsServicesViewModel : ViewModelBase, IWindowsServicesViewModel
    {
        /// <summary>
        /// Injected collaborators kept for the view model's lifetime. The two service handlers back
        /// both the commands and the status properties, and the other three feed
        /// IsAarConfigFileForced.
        /// </summary>
        private readonly IAarServiceHandler _aarServiceHandler;
        private readonly IIntelAudioServiceHandler _intelAudioServiceHandler;
        private readonly IKnownRegsHandler _knownRegsHandler;
        private readonly ITaskService _taskService;
        private readonly IAarConfigService _aarConfigService;


        public WindowsServicesViewModel(ILoggerService loggerService, IAarServiceHandler aarServiceHandler,
            IIntelAudioServiceHandler intelAudioServiceHandler, IKnownRegsHandler knownRegsHandler, ITaskService taskService, IAarConfigService aarConfigService) : base(loggerService)
        {
            _aarServiceHandler = aarServiceHandler;
            _intelAudioServiceHandler = intelAudioServiceHandler;
            _knownRegsHandler = knownRegsHandler;
            _taskService = taskService;
            _aarConfigService = aarConfigService;

            // Commands are created first, then every property is seeded from a one-time read. The
            // status events are attached only after that, so later changes replace the seeded
            // text.
            prepareCommands();
            setInitialValues();
            _aarServiceHandler.ServiceStatusChanged += aarServiceHandler_AarServiceStatusChanged;
            _intelAudioServiceHandler.ServiceStatusChanged += intelAudioServiceHandler_ServiceStatusChanged;

            // Started without awaiting and its Task is discarded. The constructor returns at the
            // loop's first await while the loop keeps going.
            _ = updateIsAarConfigUseForcedLoopAsync();

            // Set last, once commands, initial values, event handlers and the polling loop are all
            // in place.
            IsUIEnabled = true;
        }


        public ICommand RestartAarService { get; private set; }
        public ICommand StopAarService { get; private set; }
        public ICommand StartAarService { get; private set; }

        public ICommand RestartIntelAudioService { get; private set; }
        public ICommand StopIntelAudioService { get; private set; }
        public ICommand StartIntelAudioService { get; private set; }

        /// <summary>
        /// Each setter compares with its backing field first, so writing the same value again, as
        /// every polling tick does, raises no PropertyChanged.
        /// </summary>
        public string AarServiceStatus { get => _aarServiceStatus; private set { if (value != _aarServiceStatus) { _aarServiceStatus = value; onPropertyChanged(nameof(AarServiceStatus)); } } }
        public bool IsAarConfigFileForced { get => _isAarConfigFileForced; private set { if (value != _isAarConfigFileForced) { _isAarConfigFileForced = value; onPropertyChanged(nameof(IsAarConfigFileForced)); } } }

        public string IntelAudioServiceStatus { get => _intelAudioServiceStatus; private set { if (value != _intelAudioServiceStatus) { _intelAudioServiceStatus = value; onPropertyChanged(nameof(IntelAudioServiceStatus)); } } }
        public string IntelAudioServiceVersion { get => _intelAudioServiceVersion; private set { if (value != _intelAudioServiceVersion) { _intelAudioServiceVersion = value; onPropertyChanged(nameof(IntelAudioServiceVersion)); } } }

        private string _aarServiceStatus;
        private string _intelAudioServiceStatus;
        private bool _isAarConfigFileForced;
        private string _intelAudioServiceVersion;

        /// <summary>
        /// Shared builder for both services. The first argument is "Restart " plus the friendly
        /// name. Availability is checked when the command runs, not when it is built. An
        /// unavailable service is only logged as an error; otherwise the call sits between two log
        /// lines and passes a 15-second TimeSpan.
        /// </summary>
        private ICommand createRestartServiceCommand(IWindowsServiceHandler windowsServiceHandler) => createCommand(
            "Restart " + windowsServiceHandler.ServiceFriendlyName,
            () =>
            {
                if (windowsServiceHandler.IsServiceAvailable)
                {
                    _loggerService.Log("Restarting " + windowsServiceHandler.ServiceFriendlyName);
                    windowsServiceHandler.Service.Restart(TimeSpan.FromSeconds(15));
                    _loggerService.Log(windowsServiceHandler.ServiceFriendlyName + " restarted");
                }
                else _loggerService.Log("Cannot restart " + windowsServiceHandler.ServiceFriendlyName + " - it's unavailable!", MessageSeverity.Error);
            });

        /// <summary>
        /// Same pattern as the restart builder but calls Stop; for a service named X the first
        /// argument is "Stop X".
        /// </summary>
        private ICommand createStopServiceCommand(IWindowsServiceHandler windowsServiceHandler) => createCommand(
            "Stop " + windowsServiceHandler.ServiceFriendlyName,
            () =>
            {
                if (windowsServiceHandler.IsServiceAvailable)
                {
                    _loggerService.Log("Stopping " + windowsServiceHandler.ServiceFriendlyName);
                    windowsServiceHandler.Service.Stop(TimeSpan.FromSeconds(15));
                    _loggerService.Log(windowsServiceHandler.ServiceFriendlyName + " stopped");
                }
                else _loggerService.Log("Cannot stop " + windowsServiceHandler.ServiceFriendlyName + " - it's unavailable!", MessageSeverity.Error);
            });

        /// <summary>
        /// Mirrors the stop builder with Start, also passing 15 seconds.
        /// </summary>
        private ICommand createStartServiceCommand(IWindowsServiceHandler windowsServiceHandler) => createCommand(
            "Start " + windowsServiceHandler.ServiceFriendlyName,
            () =>
            {
                if (windowsServiceHandler.IsServiceAvailable)
                {
                    _loggerService.Log("Starting " + windowsServiceHandler.ServiceFriendlyName);
                    windowsServiceHandler.Service.Start(TimeSpan.FromSeconds(15));
                    _loggerService.Log(windowsServiceHandler.ServiceFriendlyName + " started");
                }
                else _loggerService.Log("Cannot start " + windowsServiceHandler.ServiceFriendlyName + " - it's unavailable!", MessageSeverity.Error);
            });

        /// <summary>
        /// Makes one command per action per service, six in all, each closing over its own handler.
        /// </summary>
        private void prepareCommands()
        {
            RestartAarService = createRestartServiceCommand(_aarServiceHandler);
            StopAarService = createStopServiceCommand(_aarServiceHandler);
            StartAarService = createStartServiceCommand(_aarServiceHandler);

            RestartIntelAudioService = createRestartServiceCommand(_intelAudioServiceHandler);
            StopIntelAudioService = createStopServiceCommand(_intelAudioServiceHandler);
            StartIntelAudioService = createStartServiceCommand(_intelAudioServiceHandler);
        }

        private void setInitialValues()
        {
            AarServiceStatus = getInitialWindowsServiceStatusValue(_aarServiceHandler);
            IsAarConfigFileForced = _knownRegsHandler.UseAarConfigFile;

            IntelAudioServiceStatus = getInitialWindowsServiceStatusValue(_intelAudioServiceHandler);
            IntelAudioServiceVersion = _intelAudioServiceHandler.Version?.ToString(4) ?? "UNKNOWN";
        }

        /// <summary>
        /// Returns the service's Status as text, or "UNKNOWN" without touching Service when the
        /// handler reports it unavailable.
        /// </summary>
        private string getInitialWindowsServiceStatusValue(IWindowsServiceHandler windowsServiceHandler)
        {
            if (windowsServiceHandler.IsServiceAvailable) return windowsServiceHandler.Service.Status.ToString();
            else return "UNKNOWN";
        }




        /// <summary>
        /// Replaces the status text with the status carried in the event args; the setter stays
        /// silent if the text is unchanged.
        /// </summary>
        private void aarServiceHandler_AarServiceStatusChanged(object sender, WindowsServiceStatusChangedEventArgs e) => AarServiceStatus = e.Status.ToString();
        private void intelAudioServiceHandler_ServiceStatusChanged(object sender, WindowsServiceStatusChangedEventArgs e) => IntelAudioServiceStatus = e.Status.ToString();

        /// <summary>
        /// Never ends. After each _taskService.Delay(100) it copies IsAarConfigUseForced into
        /// IsAarConfigFileForced, so the value seeded from _knownRegsHandler.UseAarConfigFile is
        /// replaced on the first tick.
        /// </summary>
        private async Task updateIsAarConfigUseForcedLoopAsync()
        {
            while (true)
            {
                await _taskService.Delay(100);
                IsAarConfigFileForced = _aarConfigService.IsAarConfigUseForced;
            }
        }
    }
}
