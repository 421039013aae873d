/*
 * Loads the XAML content, then binds the control to the IAudioDeviceConfigViewModel from
 * DependencyResolver.GetInstance().
 */
using System.Windows.Controls;

using DorsaTo.DependencyInjection;
using DorsaTo.ViewModels;

namespace DorsaTo.Views
{
    public partial class AudioDeviceConfigView : UserControl
    {
        public AudioDeviceConfigView()
        {
            InitializeComponent();

            DataContext = DependencyResolver.GetInstance().Get<IAudioDeviceConfigViewModel>();
        }
    }
}
