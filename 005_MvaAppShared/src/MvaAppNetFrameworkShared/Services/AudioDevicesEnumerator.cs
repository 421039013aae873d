/*
 * Wraps the NAudio device enumerator to turn capture endpoints into AudioDevice values that hold a
 * friendly name and the endpoint GUID. ApoVerificator uses that GUID to build the endpoint's
 * registry path.
 */
using System.Collections.Generic;
using System.Linq;
using MvaAppNetFrameworkShared.Models;
using NAudio.CoreAudioApi;

namespace MvaAppNetFrameworkShared.Services
{
    public class AudioDevicesEnumerator : IAudioDevicesEnumerator
    {
        #region Private members

        private readonly MMDeviceEnumerator _deviceEnumerator;

        #endregion

        #region Constructors

        public AudioDevicesEnumerator(MMDeviceEnumerator deviceEnumerator)
        {
            _deviceEnumerator = deviceEnumerator;
        }

        #endregion

        #region IAudioDevicesEnumerator members

        public AudioDevice GetDefaultMvaMicrophone()
        {
            // Returns null rather than calling GetDefaultAudioEndpoint when no default console
            // capture endpoint exists. The audio devices collector then prints "none".
            if (!_deviceEnumerator.HasDefaultAudioEndpoint(DataFlow.Capture, Role.Console))
            {
                return null;
            }

            return toAudioDevice(_deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console));
        }

        public IEnumerable<AudioDevice> GetCaptureDevices()
        {
            return _deviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).Select(toAudioDevice).ToArray();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Keeps the text after the last dot. An ID with no dot gives index -1, and -1 + 1 = 0, so
        /// the whole ID is kept.
        /// </summary>
        private static AudioDevice toAudioDevice(MMDevice device)
        {
            // The endpoint ID is "{0.0.1.00000000}.{endpoint GUID}".
            return new AudioDevice(device.FriendlyName, device.ID.Substring(device.ID.LastIndexOf('.') + 1));
        }

        #endregion
    }
}
