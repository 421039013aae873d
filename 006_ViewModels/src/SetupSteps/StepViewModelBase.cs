/*
 * Shared step base: a per-step CloseReason and a close flag that defaults to true.
 */
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class StepViewModelBase : NotifyPropertyChanged
    {
        public CloseReason CloseReason { get; } = new CloseReason();

        public bool IsCloseEnabled { get; protected set; } = true;
    }
}
