/*
 * Base contract for most view models: property change notification plus an IsUIEnabled switch.
 */
using System.ComponentModel;

namespace DorsaTo.ViewModels
{
    public interface IViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Readable and writable, so code outside the view model can turn the UI on or off.
        /// </summary>
        bool IsUIEnabled { set; get; }
    }
}
