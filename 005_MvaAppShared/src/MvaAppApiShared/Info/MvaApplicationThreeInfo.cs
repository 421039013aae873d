/*
 * Describes the third test app, matched in configs by
 * MvaConsts.MvaApplicationThreePackageFamilyName; version stays null.
 */
using MvaAppShared.Helpers;

namespace MvaAppApiShared.Info
{
    public class MvaApplicationThreeInfo : MvaAppInfoBase
    {
        public override string ApplicationName => "MVA application three";

        public override string PackageFamilyName => MvaConsts.MvaApplicationThreePackageFamilyName;
    }
}
