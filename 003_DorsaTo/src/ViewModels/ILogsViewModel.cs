/*
 * Exposes three commands for each of two logging targets: enable logging, disable logging, and
 * open its folder. It also exposes one read-only flag per target that shows whether that logging
 * is on.
 */
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public interface ILogsViewModel : IViewModelBase
    {
        ICommand EnableIntelKeywordDetectorAdapterLogging { get; }
        ICommand DisableIntelKeywordDetectorAdapterLogging { get; }
        ICommand OpenIntelKeywordDetectorAdapterLogsFolder { get; }

        ICommand EnableSecondStageRawDumpsLogging { get; }
        ICommand DisableSecondStageRawDumpsLogging { get; }
        ICommand OpenSecondStageRawDumpsFolder { get; }

        /// <summary>
        /// Get-only flags, so the view cannot change them directly.
        /// </summary>
        bool IsIntelKeywordDetectorAdapterLogging { get; }
        bool IsSecondStageDumpsLogging { get; }
    }
}
