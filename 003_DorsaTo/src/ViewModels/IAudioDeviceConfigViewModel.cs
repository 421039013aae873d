/*
 * Exposes an audio device's name and GUID as read-only strings.
 */
namespace DorsaTo.ViewModels
{
    public interface IAudioDeviceConfigViewModel : IViewModelBase
    {
        string Name { get; }
        string Guid { get; }
    }
}
