using MvaAppApiShared.Info;

namespace MvaAppApiShared.Settings
{
    /// <summary>
    /// One app entry of the AAR configuration: the app and the model it detects.
    /// </summary>
    public class MvaAppConfiguration
    {
        public IMvaAppInfo Application { get; set; }

        public KeywordActivationModel Model { get; set; }
    }
}
