/*
 * Builds one image per user scenario and dims every image except the selected one.
 * SetUserScenario_Count has to run first, because ShowOSD only restyles images that already exist.
 * Each ShowOSD restarts a shared two-second timer, and the window hides when that timer runs out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using OmApSvcBroker.CS;

namespace OmApSvcBroker.PopWindow
{
    /// <summary>
    /// Shows the user scenarios side by side with the selected one highlighted, and hides itself
    /// two seconds after the last ShowOSD.
    /// </summary>
    public partial class Wnd_OSD_Userscenario : Window
    {
        private readonly DispatcherTimer hideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public Wnd_OSD_Userscenario()
        {
            InitializeComponent();
            hideTimer.Tick += (sender, e) => { hideTimer.Stop(); Hide(); };
        }

        public void SetUserScenario_Count(int count)
        {
            Panel_Scenario.Children.Clear();
            for (int i = 0; i < count; i++)
            {
                // The images are loaded as 0.png through count-1.png, so child index i is scenario
                // i. A count of 3 loads 0.png, 1.png and 2.png.
                Panel_Scenario.Children.Add(new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Images/Scenario/" + i + ".png")), Width = 72, Height = 72, Margin = new Thickness(8) });
            }
        }

        public void ShowOSD(int scenario)
        {
            for (int i = 0; i < Panel_Scenario.Children.Count; i++)
            {
                // If the scenario is outside the child range, for example 5 with three images,
                // every image is dimmed to 0.35.
                Panel_Scenario.Children[i].Opacity = i == scenario ? 1 : 0.35;
            }
            // Calling Stop before Start resets the countdown, so rapid calls keep the window
            // visible until two seconds after the last one.
            hideTimer.Stop();
            hideTimer.Start();
        }

        public void ChnageUI(bool isDark)
        {
            Cfunction.ChangeUI_Color(isDark, this);
        }
    }
}
