/*
 * Handles one service found by its exact name and reads the file version of its binary. Version
 * looks up the service's ImagePath in the registry on every read, turns it into a file path and
 * reads the version resource from that file. It returns null when the value is missing or not a
 * string, or when no file exists at the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MvaAppShared;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public class IntelAudioServiceHandler : WindowsServiceHandlerBase, IIntelAudioServiceHandler
    {
        #region Private members

        private readonly IRegistryService _registryService;

        #endregion

        #region Constructors

        public IntelAudioServiceHandler(IWindowsServiceController windowsServiceController, ITaskService taskService, IRegistryService registryService)
            : base(windowsServiceController, taskService)
        {
            _registryService = registryService;
        }

        #endregion

        #region IIntelAudioServiceHandler members

        public override string ServiceFriendlyName => MvaConsts.IntelAudioServiceFriendlyName;

        public Version Version
        {
            get
            {
                // The as-cast gives null both for a missing value and for a value of another type.
                var imagePath = _registryService.GetValue(RegistryHive.LocalMachine, RegistryConsts.IntelAudioService, "ImagePath") as string;
                if (imagePath == null)
                {
                    return null;
                }

                // ImagePath may be quoted and may use environment variables.
                imagePath = Environment.ExpandEnvironmentVariables(imagePath.Trim().Trim('"'));
                // An ImagePath with arguments after the binary, e.g. "C:\x.exe" -k, keeps its
                // opening quote trimmed but not the text after it, so this check fails and Version
                // is null.
                if (!File.Exists(imagePath))
                {
                    return null;
                }

                var versionInfo = FileVersionInfo.GetVersionInfo(imagePath);
                return new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// An exact, case-sensitive match; null when the service is not installed.
        /// </summary>
        protected override string findServiceName() =>
            _windowsServiceController.GetServiceNames().FirstOrDefault(x => x == MvaConsts.IntelAudioServiceName);

        #endregion
    }
}
