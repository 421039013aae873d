using System;

namespace MvaAppApiShared.Info
{
    public interface IMvaAppInfo
    {
        string ApplicationName { get; }

        /// <summary>
        /// Null when the version is not known.
        /// </summary>
        Version Version { get; }
    }
}
