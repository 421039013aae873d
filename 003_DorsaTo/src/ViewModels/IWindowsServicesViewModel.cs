/*
 * Exposes commands to restart, stop and start two Windows services, with read-only status text for
 * each. The Aar service also has a flag for a forced config file, and the Intel audio service has
 * a version string.
 */
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public interface IWindowsServicesViewModel : IViewModelBase
    {
        ICommand RestartAarService { get; }
        ICommand StopAarService { get; }
        ICommand StartAarService { get; }
        ICommand RestartIntelAudioService { get; }
        ICommand StopIntelAudioService { get; }
        ICommand StartIntelAudioService { get; }


        /// <summary>
        /// Status values are get-only strings, so the view only displays them.
        /// </summary>
        string AarServiceStatus { get; }
        bool IsAarConfigFileForced { get; }

        string IntelAudioServiceStatus { get; }
        string IntelAudioServiceVersion { get; }

    }
}
