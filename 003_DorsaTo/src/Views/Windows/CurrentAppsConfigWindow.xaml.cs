/*
 * Window that shows a problem detection context through its view model and closes itself when the
 * view model raises CloseWindowButtonPressed.
 */
using System.Windows;

using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;

using DorsaTo.DependencyInjection;
using DorsaTo.ViewModels.Windows;

namespace DorsaTo.Views.Windows
{
    public partial class CurrentAppsConfigWindow : Window
    {
        public CurrentAppsConfigWindow(ProblemDetectionContext context)
        {
            InitializeComponent();

            ICurrentAppsConfigWindowViewModel viewModel = DependencyResolver.GetInstance().Get<ICurrentAppsConfigWindowViewModel>();

            DataContext = viewModel;
            // Subscribing before Initialize means a close request raised during initialization is
            // still handled.
            viewModel.CloseWindowButtonPressed += closeWindowButtonPressed;
            viewModel.Initialize(context);
        }

        private void closeWindowButtonPressed(object sender, System.EventArgs e)
        {
            // Dispatcher.Invoke runs Close on the UI thread, so the event may be raised from any
            // thread.
            Application.Current.Dispatcher.Invoke(() => Close());
        }
    }
}
