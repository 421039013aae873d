/*
 * Switches to another step view model or closes the application; T must be an ISetupStepViewModel.
 */
namespace Interfaces.ViewModels
{
    public interface IStepsSwitcher<T> where T : ISetupStepViewModel
    {
        void SwitchStep(T nextStepViewModel);

        void InvokeApplicationClose();
    }
}
