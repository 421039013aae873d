/*
 * Window that labels its controls from StringTable, moves the display brightness to the slider
 * value and reads it back, and runs or stops a CPU load on all threads. The Start and Stop buttons
 * toggle each other's state, and closing the window also stops the load.
 */
using System.ComponentModel;
using System.Windows;

namespace BatteryCalibration
{
    /// <summary>
    /// Shows and sets the brightness, and starts and stops the CPU load; the load also stops when
    /// the window closes.
    /// </summary>
    public partial class MainWindow : Window
    {
        private StringTable mStrTable = new StringTable();
        private CheckUpdate mCheckUpdate = new CheckUpdate();
        private BrightnessCtrl mBrightness = new BrightnessCtrl();
        private CPULoadingCtrl mCpuLoading = new CPULoadingCtrl();

        public MainWindow()
        {
            InitializeComponent();
            Title = mStrTable["Title"];
            txtBrightness.Text = mStrTable["Brightness"];
            btnSetBrightness.Content = mStrTable["SetBrightness"];
            txtCpuLoad.Text = mStrTable["CpuLoad"];
            btnStart.Content = mStrTable["Start"];
            btnStop.Content = mStrTable["Stop"];
            sldBrightness.Value = mBrightness.GetBrightness();
        }

        private void btnSetBrightness_Click(object sender, RoutedEventArgs e)
        {
            mBrightness.SetBrightness((int)sldBrightness.Value);
            // Reading the brightness back makes the slider show the level actually applied, which
            // can differ from the level requested.
            sldBrightness.Value = mBrightness.GetBrightness();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // The slider value is divided by 100, so 75 becomes 0.75.
            mCpuLoading.SetAllThread(sldCpuLoad.Value / 100);
            // Disabling Start while the load runs keeps it from being started twice.
            btnStart.IsEnabled = false;
            btnStop.IsEnabled = true;
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            mCpuLoading.DisableAllThread();
            btnStart.IsEnabled = true;
            btnStop.IsEnabled = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stops the load threads so they do not keep running after the window closes.
            mCpuLoading.DisableAllThread();
        }
    }
}
