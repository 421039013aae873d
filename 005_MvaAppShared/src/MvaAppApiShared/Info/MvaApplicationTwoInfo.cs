/*
 * Describes the second test app, matched in configs by
 * MvaConsts.MvaApplicationTwoPackageFamilyName; version stays null.
 */
using MvaAppShared.Helpers;

namespace MvaAppApiShared.Info
{
    public class MvaApplicationTwoInfo : MvaAppInfoBase
    {
        public override string ApplicationName => "MVA application two";

        public override string PackageFamilyName => MvaConsts.MvaApplicationTwoPackageFamilyName;
    }
}
