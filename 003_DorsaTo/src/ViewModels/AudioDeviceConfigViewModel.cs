/*
 * Keeps Name and Guid in step with the default capture device that the audio-devices enumerator
 * reports. The constructor starts a polling loop that waits 200 ms through the task service and
 * then reads the device again, so a device change shows up after up to about one period. The
 * setters raise PropertyChanged only when a value really differs, so polling an unchanged device
 * sends no updates to the view.
 */
using MvaAppShared.Logging;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public class AudioDeviceConfigViewModel :
        ViewModelBase,
        IAudioDeviceConfigViewModel
    {
        #region Private fields

        private readonly MvaAppShared.ITaskService _taskSevice;
        private readonly MvaAppNetFrameworkShared.Services.IAudioDevicesEnumerator _audioDevicesEnumerator;
        private string _name;
        private string _guid;

        #endregion

        #region Constructors

        public AudioDeviceConfigViewModel(
            ILoggerService loggerService,
            MvaAppShared.ITaskService taskService,
            MvaAppNetFrameworkShared.Services.IAudioDevicesEnumerator audioDevicesEnumerator)
            : base(loggerService)
        {
            _taskSevice = taskService;
            _audioDevicesEnumerator = audioDevicesEnumerator;
            // The returned task is neither stored nor awaited, so the constructor returns while
            // polling goes on in the background.
            refreshingAudioDevicesLoopTask();
        }
        #endregion

        #region Public properties

        public ICommand RefreshDevice { get; private set; }

        public string Name
        {
            get
            {
                return _name;
            }
            private set
            {
                if (_name != value)
                {
                    _name = value;
                    onPropertyChanged("Name");
                }
            }
        }

        public string Guid
        {
            get
            {
                return _guid;
            }
            private set
            {
                if (_guid != value)
                {
                    _guid = value;
                    onPropertyChanged("Guid");
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The loop has no exit condition and runs for the object's lifetime. Each pass waits
        /// first, so the first values appear about 200 ms after construction.
        /// </summary>
        private async Task refreshingAudioDevicesLoopTask()
        {
            while (true)
            {
                await _taskSevice.Delay(200);
                refreshAudioDeviceValues();
            }
        }

        private void refreshAudioDeviceValues()
        {
            var defaultDevice = _audioDevicesEnumerator.GetDefaultMvaMicrophone();
            // With no default device, Name gets a placeholder text and Guid gets an empty string
            // rather than null, so bindings still receive strings.
            if(defaultDevice == null)
            {
                Name = "No default capture device";
                Guid = string.Empty;
                return;
            }

            Name = defaultDevice.FriendlyName;
            Guid = defaultDevice.Guid;
        }

        #endregion
    }

}
