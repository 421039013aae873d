/*
 * The main window's view model: switches setup steps, raises property changes, and opens or closes
 * a loading panel.
 */
using System.ComponentModel;

namespace Interfaces.ViewModels
{
    public interface IMainViewModel : IStepsSwitcher<ISetupStepViewModel>, INotifyPropertyChanged
    {
        bool IsLoadingPanelOpened { get; set; }
    }
}
