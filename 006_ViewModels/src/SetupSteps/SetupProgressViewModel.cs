/*
 * Copies the setup model's ProgressChanged reports into CurrentProgress for the view and sets
 * IsCloseEnabled to false for this step. It subscribes in the constructor and detaches once a
 * report of 100 arrives.
 */
using System.ComponentModel;
using Interfaces;
using Interfaces.ViewModels;

namespace ViewModels.SetupSteps
{
    public class SetupProgressViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "SetupProgressDataTemplate";
        private readonly ISetupModel _model;
        private readonly IWizardRouter _router;
        private int _progress;

        public SetupProgressViewModel(ISetupModel model, IWizardRouter router)
        {
            _router = router;
            _model = model;
            _model.ProgressChanged += OnProgressChanged;
            IsCloseEnabled = false;
        }

        public string DataTemplate => _dataTemplate;

        public int CurrentProgress
        {
            get => _progress;
            private set
            {
                if (_progress != value)
                {
                    _progress = value;
                    OnPropertyChanged();
                }
            }
        }

        private void OnProgressChanged(object sender, int e)
        {
            CurrentProgress = e;
            // Only a report of exactly 100 detaches the handler; a run that stops below 100 stays
            // subscribed.
            if (CurrentProgress == 100)
            {
                _model.ProgressChanged -= OnProgressChanged;
            }
        }
    }
}
