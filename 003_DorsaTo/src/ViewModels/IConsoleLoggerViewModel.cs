/*
 * Exposes a settable LogDebugMessages switch with change notification.
 */
using System.ComponentModel;

namespace DorsaTo.ViewModels
{
    /// <summary>
    /// Extends INotifyPropertyChanged directly, not IViewModelBase, so it has no IsUIEnabled.
    /// </summary>
    public interface IConsoleLoggerViewModel : INotifyPropertyChanged
    {
        bool LogDebugMessages { get; set; }
    }
}
