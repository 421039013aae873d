using System;
using MvaAppApiShared.Info;

namespace DorsaTo
{
    /// <summary>
    /// DorsaTo's own application info, shown in the footer. The version is that of the DorsaTo
    /// executable, the entry assembly of the running program.
    /// </summary>
    public class DorsaToInfo : IMvaAppInfo
    {
        public string ApplicationName => "DorsaTo";

        public Version Version => typeof(DorsaToInfo).Assembly.GetName().Version;
    }
}
