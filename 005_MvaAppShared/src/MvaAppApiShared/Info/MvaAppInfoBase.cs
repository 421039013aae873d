using System;

namespace MvaAppApiShared.Info
{
    /// <summary>
    /// An app that AAR can activate. The package family name identifies it in the AAR config
    /// file, the privacy settings and the registry.
    /// </summary>
    public abstract class MvaAppInfoBase : IMvaAppInfo
    {
        public abstract string ApplicationName { get; }

        public abstract string PackageFamilyName { get; }

        public Version Version => null;
    }
}
