using System.Collections.Generic;
using MvaAppApiShared.Info;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IMvaApplicationInfoHolder
    {
        /// <summary>
        /// Cortana and the three MVA test apps.
        /// </summary>
        IEnumerable<MvaAppInfoBase> ApplicationsInfo { get; }
    }
}
