/*
 * Exposes a single read-only footprint text for the footer.
 */
namespace DorsaTo.ViewModels
{
    public interface IFooterViewModel : IViewModelBase
    {
        string FootprintText { get; }
    }
}
