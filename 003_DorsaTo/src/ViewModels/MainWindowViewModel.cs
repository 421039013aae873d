/*
 * Main-window view model with no state of its own. It only enables the UI, and the base setter
 * then raises a change for all properties.
 */
using MvaAppShared.Logging;
using MvaAppShared;

namespace DorsaTo.ViewModels
{
    public class MainWindowViewModel :
        ViewModelBase,
        IMainWindowViewModel
    {
        public MainWindowViewModel(
            ILoggerService loggerService)
            : base(
                  loggerService)
        {
            IsUIEnabled = true;
        }
    }
}
