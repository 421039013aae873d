/*
 * Returns the holder's application infos minus the entries of the one excluded info type, the same
 * filter AppsRegCleaner applies. The query is lazy, so it runs again on each enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using MvaAppApiShared.Info;

namespace MvaAppNetFrameworkShared.Services.Diagnose
{
    public class MvaAppInfoCollection : IMvaAppInfoCollection
    {
        private readonly IMvaApplicationInfoHolder _mvaApplicationInfoHolder;

        public MvaAppInfoCollection(IMvaApplicationInfoHolder mvaApplicationInfoHolder)
        {
            _mvaApplicationInfoHolder = mvaApplicationInfoHolder;
        }

        public IEnumerable<MvaAppInfoBase> MvaAppsInfo => _mvaApplicationInfoHolder.ApplicationsInfo.Where(x => !(x is CortanaAppInfo));
    }
}
