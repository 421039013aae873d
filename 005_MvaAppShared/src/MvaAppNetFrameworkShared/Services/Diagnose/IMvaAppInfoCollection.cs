using System.Collections.Generic;
using MvaAppApiShared.Info;

namespace MvaAppNetFrameworkShared.Services.Diagnose
{
    public interface IMvaAppInfoCollection
    {
        /// <summary>
        /// The three MVA test apps.
        /// </summary>
        IEnumerable<MvaAppInfoBase> MvaAppsInfo { get; }
    }
}
