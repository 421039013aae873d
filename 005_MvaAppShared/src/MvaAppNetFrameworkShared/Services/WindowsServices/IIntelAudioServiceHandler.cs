using System;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public interface IIntelAudioServiceHandler : IWindowsServiceHandler
    {
        /// <summary>
        /// The file version of the service binary, with four parts; null when it cannot be read.
        /// </summary>
        Version Version { get; }
    }
}
