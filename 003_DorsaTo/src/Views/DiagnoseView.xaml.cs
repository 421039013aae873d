/*
 * Loads the XAML, then uses the resolver's IDiagnoseViewModel as this control's DataContext.
 */
using System.Windows.Controls;

using DorsaTo.DependencyInjection;
using DorsaTo.ViewModels;

namespace DorsaTo.Views
{
    public partial class DiagnoseView : UserControl
    {
        public DiagnoseView()
        {
            InitializeComponent();

            DataContext = DependencyResolver.GetInstance().Get<IDiagnoseViewModel>();
        }
    }
}
