using System.Collections.Generic;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IApoDataSupplier
    {
        /// <summary>
        /// The CLSIDs (with braces) of the registered Intel MVA audio processing objects.
        /// </summary>
        IEnumerable<string> MvaApoClsids { get; }
    }
}
