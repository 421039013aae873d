namespace MvaAppNetFrameworkShared.Models
{
    public class AudioDevice
    {
        public AudioDevice(string friendlyName, string guid)
        {
            FriendlyName = friendlyName;
            Guid = guid;
        }

        public string FriendlyName { get; private set; }

        /// <summary>
        /// The endpoint GUID with braces, as in the MMDevices registry keys.
        /// </summary>
        public string Guid { get; private set; }
    }
}
