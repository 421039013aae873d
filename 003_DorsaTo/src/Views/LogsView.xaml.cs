/*
 * Loads the XAML, then uses the resolver's ILogsViewModel as this control's DataContext.
 */
using System.Windows.Controls;

using DorsaTo.DependencyInjection;
using DorsaTo.ViewModels;

namespace DorsaTo.Views
{
    public partial class LogsView : UserControl
    {
        public LogsView()
        {
            InitializeComponent();

            DataContext = DependencyResolver.GetInstance().Get<ILogsViewModel>();
        }
    }
}
