using System.Windows;
using System.Windows.Interop;

namespace OmApSvcBroker
{
    /// <summary>
    /// Starts the broker's hidden host window: it gets a window handle, so SourceInitialized runs
    /// and WndProc receives messages, but it is never shown. The process ends when it closes.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Set explicitly: MainWindow's OSD fields create their windows first, and the first
            // window would otherwise become the application's main window.
            MainWindow = new OmApSvcBroker.MainWindow();
            new WindowInteropHelper(MainWindow).EnsureHandle();
        }
    }
}
