/*
 * Describes the first test app, matched in configs by
 * MvaConsts.MvaApplicationOnePackageFamilyName; version stays null.
 */
using MvaAppShared.Helpers;

namespace MvaAppApiShared.Info
{
    public class MvaApplicationOneInfo : MvaAppInfoBase
    {
        public override string ApplicationName => "MVA application one";

        public override string PackageFamilyName => MvaConsts.MvaApplicationOnePackageFamilyName;
    }
}
