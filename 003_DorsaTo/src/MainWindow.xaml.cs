/*
 * Builds the main window, binds it to the IMainWindowViewModel from the dependency resolver, and
 * logs a ready message through the resolved ILoggerService once setup is done.
 */
using System.Windows;

using MvaAppShared.Logging;

using DorsaTo.DependencyInjection;
using DorsaTo.ViewModels;

namespace DorsaTo
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            DependencyResolver dependencyResolver = DependencyResolver.GetInstance();
            DataContext = dependencyResolver.Get<IMainWindowViewModel>();

            ILoggerService loggerService = dependencyResolver.Get<ILoggerService>();

            loggerService.Log("Program is ready!");
        }
    }
}
