/*
 * Window that binds its view model and then starts resolving the problems in the given detection
 * context.
 */
using System.Threading.Tasks;
using System.Windows;

using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;

using DorsaTo.DependencyInjection;
using DorsaTo.ViewModels.Windows;

namespace DorsaTo.Views.Windows
{
    public partial class ProblemResolvingWindow : Window
    {
        public ProblemResolvingWindow(ProblemDetectionContext context)
        {
            InitializeComponent();

            IProblemResolvingWindowViewModel viewModel = DependencyResolver.GetInstance().Get<IProblemResolvingWindowViewModel>();

            DataContext = viewModel;

            // Runs on a thread-pool task without awaiting, so the constructor returns and the
            // window can show while resolution proceeds.
            Task.Run(() => viewModel.ResolveProblems(context));
        }
    }
}
