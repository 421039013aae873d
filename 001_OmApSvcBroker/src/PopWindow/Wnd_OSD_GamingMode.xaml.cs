using System;
using System.Windows;
using System.Windows.Threading;
using OmApSvcBroker.CS;

namespace OmApSvcBroker.PopWindow
{
    /// <summary>
    /// Created for each gaming-mode event; it closes itself after two seconds.
    /// </summary>
    public partial class Wnd_OSD_GamingMode : Window
    {
        public Wnd_OSD_GamingMode(bool isDark)
        {
            InitializeComponent();
            Cfunction.ChangeUI_Color(isDark, this);
            DispatcherTimer closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            closeTimer.Tick += (sender, e) => { closeTimer.Stop(); Close(); };
            closeTimer.Start();
        }
    }
}
