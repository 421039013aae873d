/*
 * Drives the shell that hosts the current wizard step and handles application close. SwitchStep
 * replaces CurrentStep, and every close path reads that step's CloseReason. CloseCommand and
 * InvokeApplicationClose either open a confirmation dialog or call the close action at once.
 * YesCommand closes with the step's return code, and NoCommand only hides the dialog. CurrentStep
 * must be set through SwitchStep before any close path runs, because each one dereferences it.
 */
using System;
using System.Windows.Input;
using Interfaces.Core.SystemApi;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels
{
    /// <summary>
    ///     Main application's view model.
    /// </summary>
    public class MainViewModel : NotifyPropertyChanged, IMainViewModel
    {
        /// <summary>
        /// Called with the current step's CloseRetCode whenever the application is to close.
        /// </summary>
        private readonly Action<WindowsError> _closeAction;
        private ISetupStepViewModel _currentStep;
        private bool _isCloseDialogOpened;
        private bool _isLoadingPanelOpened;

        /// <summary>
        ///     Ctor.
        /// </summary>
        /// <param name="closeAction"></param>
        public MainViewModel(Action<WindowsError> closeAction)
        {
            _closeAction = closeAction;
            YesCommand = new RelayCommand(CloseApp);
            NoCommand = new RelayCommand((Action) delegate { IsCloseDialogOpened = false; });
            CloseCommand = new RelayCommand(OpenCloseDialog);
        }

        public ISetupStepViewModel CurrentStep
        {
            get => _currentStep;
            private set
            {
                // Reference comparison: switching to the same instance raises no change.
                // WizardRouter step properties build a new instance on every read, though, so each
                // navigation through them notifies.
                if (_currentStep != value)
                {
                    _currentStep = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsCloseDialogOpened
        {
            get => _isCloseDialogOpened;
            set
            {
                if (_isCloseDialogOpened != value)
                {
                    _isCloseDialogOpened = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsLoadingPanelOpened
        {
            get => _isLoadingPanelOpened;
            set
            {
                if (_isLoadingPanelOpened != value)
                {
                    _isLoadingPanelOpened = value;
                    OnPropertyChanged();
                }
            }
        }

        public ICommand CloseCommand { get; }

        public ICommand YesCommand { get; }

        public ICommand NoCommand { get; }

        public void InvokeApplicationClose()
        {
            OpenCloseDialog();
        }

        public void SwitchStep(ISetupStepViewModel nextStepViewModel)
        {
            CurrentStep = nextStepViewModel;
        }

        private void CloseApp()
        {
            _closeAction.Invoke(CurrentStep.CloseReason.CloseRetCode);
        }

        private void OpenCloseDialog()
        {
            // FinishSetupViewModel sets ShouldPromptOpened, so closing there asks first.
            // SetupFailedViewModel clears it, so closing there happens at once with
            // INSTALL_FAILURE.
            if (CurrentStep.CloseReason.ShouldPromptOpened)
            {
                IsCloseDialogOpened = true;
            }
            else
            {
                _closeAction.Invoke(CurrentStep.CloseReason.CloseRetCode);
            }
        }
    }
}
