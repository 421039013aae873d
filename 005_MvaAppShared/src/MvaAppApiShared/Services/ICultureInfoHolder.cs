using System.Collections.Generic;
using System.Globalization;

namespace MvaAppApiShared.Services
{
    public interface ICultureInfoHolder
    {
        /// <summary>
        /// The languages offered for keyword activation.
        /// </summary>
        IEnumerable<CultureInfo> CultureInfos { get; }
    }
}
