/*
 * Main window view model contract, adding nothing to IViewModelBase.
 */
namespace DorsaTo.ViewModels
{
    public interface IMainWindowViewModel : IViewModelBase
    {
    }
}
