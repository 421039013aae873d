using System.Collections.Generic;
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IAudioDevicesEnumerator
    {
        /// <summary>
        /// The default capture device, which MVA listens on; null when there is none.
        /// </summary>
        AudioDevice GetDefaultMvaMicrophone();

        /// <summary>
        /// The active capture devices.
        /// </summary>
        IEnumerable<AudioDevice> GetCaptureDevices();
    }
}
