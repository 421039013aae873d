using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using OmApSvcBroker.CS;

namespace OmApSvcBroker.PopWindow
{
    /// <summary>
    /// The hotkey indicator. It is created once and shown again for every event; it hides itself
    /// two seconds after the last ShowOSD.
    /// </summary>
    public partial class Wnd_OSD : Window
    {
        private readonly DispatcherTimer hideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public Wnd_OSD()
        {
            InitializeComponent();
            hideTimer.Tick += (sender, e) => { hideTimer.Stop(); Hide(); };
        }

        public void ShowOSD(WMIEvent.Type_OSD osd)
        {
            Img_OSD.Source = new BitmapImage(new Uri("pack://application:,,,/Images/OSD/" + osd + ".png"));
            // OSD_Bluetooth_on is shown as "Bluetooth on".
            Txt_OSD.Text = osd.ToString().Substring(4).Replace('_', ' ');
            hideTimer.Stop();
            hideTimer.Start();
        }

        public void ChnageUI(bool isDark)
        {
            Cfunction.ChangeUI_Color(isDark, this);
        }
    }
}
