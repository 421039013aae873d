/*
 * Describes Cortana for AAR configuration, matched by MvaConsts.CortanaPackageFamilyName; version
 * unknown.
 */
using MvaAppShared.Helpers;

namespace MvaAppApiShared.Info
{
    public class CortanaAppInfo : MvaAppInfoBase
    {
        public override string ApplicationName => "Cortana";

        public override string PackageFamilyName => MvaConsts.CortanaPackageFamilyName;
    }
}
