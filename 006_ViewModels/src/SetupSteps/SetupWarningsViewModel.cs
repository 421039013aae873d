/*
 * Walks the user through setup warnings one data template at a time, then moves to a finish step.
 * The error handler turns the warning codes into a list of template names, and
 * CurrentWarningDataTemplate is always the first entry. Next removes that entry. When the list
 * runs empty, needReboot picks the reboot or no-reboot finish page.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.SystemApi;
using Interfaces.ViewModels;
using Tools;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    internal class SetupWarningsViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "SetupWarningsDataTemplate";
        private readonly IWizardRouter _router;
        private readonly List<string> _warningDataTemplates;
        private readonly bool _needReboot;
        private string _currentWarningDataTemplate;


        public SetupWarningsViewModel(IWizardRouter router,
            IErrorCodesHandler errorResourceProvider, bool needReboot, IEnumerable<InternalErrorCode> warningCodes)
        {
            _router = router;
            _warningDataTemplates = errorResourceProvider.GetFilteredWarningsDataTemplates(warningCodes).ToList();
            _needReboot = needReboot;
            NextCommand = new RelayCommand(Next);
            // If no templates are left after filtering, this routes to a finish step from inside
            // the constructor.
            MoveToNextWarning();
        }

        public string DataTemplate => _dataTemplate;

        public ICommand NextCommand { get; }

        public string CurrentWarningDataTemplate
        {
            get => _currentWarningDataTemplate;
            private set
            {
                if (_currentWarningDataTemplate != value)
                {
                    _currentWarningDataTemplate = value;
                    OnPropertyChanged();
                }
            }
        }

        private void Next()
        {
            // Example: with [A, B] the constructor shows A, the first Next removes A and shows B,
            // and the second removes B and moves to a finish step. Remove drops only the first
            // match, so each duplicate name costs one more Next and raises no change notification.
            _warningDataTemplates.Remove(CurrentWarningDataTemplate);
            MoveToNextWarning();
        }

        private void MoveToNextWarning()
        {
            if (_warningDataTemplates.IsEmpty())
            {
                MoveToFinishStep();
            }
            else
            {
                CurrentWarningDataTemplate = _warningDataTemplates.FirstOrDefault();
            }
        }

        private void MoveToFinishStep()
        {
            if (_needReboot)
            {
                _router.MoveToStep(_router.FinishViewModel);
            }
            else
            {
                _router.MoveToStep(_router.FinishWithoutRestartViewModel);
            }
        }
    }
}
