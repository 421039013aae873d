using System.Windows;

namespace SetupRST
{
    /// <summary>
    /// Starts the wizard: the composition root builds and joins the pieces, the window shows the
    /// main view model, and the process exits with the code of the step that closes it. A command
    /// line with a job of its own (-extractdrivers) runs that job instead, without a window.
    /// </summary>
    public partial class App : Application
    {
        private bool _exiting;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var root = new CompositionRoot(code =>
            {
                _exiting = true;
                Shutdown((int)code);
            });
            Exit += (sender, args) => root.Dispose();
            DispatcherUnhandledException += (sender, args) =>
            {
                root.Logger.Error(args.Exception);
                root.Router.MoveToErrorStep(args.Exception);
                args.Handled = true;
            };
            if(await root.RunCommandLineAsync(e.Args))
            {
                return;
            }

            var window = new MainWindow { DataContext = root.MainViewModel };
            // The system close (Alt+F4) takes the path of the close button; only the exit action
            // lets the window close.
            window.Closing += (sender, args) =>
            {
                if(!_exiting)
                {
                    args.Cancel = true;
                    if(root.MainViewModel.CurrentStep?.IsCloseEnabled == true)
                    {
                        root.MainViewModel.CloseCommand.Execute(null);
                    }
                }
            };
            window.Show();
            await root.StartAsync();
        }
    }
}
