/*
 * Writes a text report of the default capture device and every active capture device, each shown
 * as its friendly name followed by its GUID.
 */
using System.Linq;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class AudioDevicesCollector : DumpCollectorBase
    {
        private readonly IAudioDevicesEnumerator _audioDevicesEnumerator;

        public AudioDevicesCollector(IFileService fileService, IAudioDevicesEnumerator audioDevicesEnumerator)
            : base(fileService)
        {
            _audioDevicesEnumerator = audioDevicesEnumerator;
        }

        public override string Name => "Audio devices";

        public override void Collect(string outputDirectoryPath)
        {
            // This is null when there is no default console capture endpoint, and the report then
            // says "none". With no active devices, nothing follows the list header.
            var defaultDevice = _audioDevicesEnumerator.GetDefaultMvaMicrophone();
            writeFile(outputDirectoryPath, "AudioDevices.txt",
                $"Default capture device: {(defaultDevice == null ? "none" : $"{defaultDevice.FriendlyName} {defaultDevice.Guid}")}\r\n" +
                "Active capture devices:\r\n" +
                string.Join("\r\n", _audioDevicesEnumerator.GetCaptureDevices().Select(x => $"{x.FriendlyName} {x.Guid}")));
        }
    }
}
