using System.Windows;

using DorsaTo.ViewModels.Windows;
using DorsaTo.Views.Windows;

namespace DorsaTo
{
    public partial class App : Application
    {
    }
}
