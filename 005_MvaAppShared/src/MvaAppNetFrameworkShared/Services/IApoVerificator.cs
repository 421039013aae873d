using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IApoVerificator
    {
        /// <summary>
        /// True when the capture device's effect properties name one of the Intel MVA APOs.
        /// </summary>
        bool IsMvaApoSet(AudioDevice captureDevice);
    }
}
