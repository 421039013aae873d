/*
 * Supplies a fixed list of four app info objects, created once per holder and returned as the same
 * array on each read.
 */
using System.Collections.Generic;
using MvaAppApiShared.Info;

namespace MvaAppNetFrameworkShared.Services
{
    public class MvaApplicationInfoHolder : IMvaApplicationInfoHolder
    {
        public IEnumerable<MvaAppInfoBase> ApplicationsInfo { get; } = new MvaAppInfoBase[]
        {
            new CortanaAppInfo(),
            new MvaApplicationOneInfo(),
            new MvaApplicationTwoInfo(),
            new MvaApplicationThreeInfo()
        };
    }
}
