/*
 * Exposes an EnableLua command and a read-only status flag for the view.
 */
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public interface IEnableLuaViewModel : IViewModelBase
    {
        ICommand EnableLua { get; }
        bool EnableLuaStatus { get; }
    }
}
