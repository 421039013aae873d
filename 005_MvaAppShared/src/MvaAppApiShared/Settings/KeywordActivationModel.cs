using System.Globalization;

namespace MvaAppApiShared.Settings
{
    /// <summary>
    /// One keyword (phrase) model. Guid identifies the model; CultureInfo is the language it is
    /// configured for.
    /// </summary>
    public class KeywordActivationModel
    {
        public string DisplayName { get; set; }

        public string Guid { get; set; }

        public CultureInfo CultureInfo { get; set; }
    }
}
