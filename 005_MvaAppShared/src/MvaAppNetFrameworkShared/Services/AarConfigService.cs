/*
 * Reads and writes the AAR config JSON through IFileService, and reads and sets the HKLM DWORD
 * that forces AAR to use that file through IRegistryService. Reading maps each JSON entry to an
 * MvaAppConfiguration. It resolves the app by package family name against the known apps and drops
 * entries whose app is not found. Writing does the reverse mapping. Both use AarConfigFilePath,
 * which is fixed at construction.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using MvaAppApiShared.Info;
using MvaAppApiShared.Settings;
using MvaAppShared.Helpers;
using Newtonsoft.Json;

namespace MvaAppNetFrameworkShared.Services
{
    /// <summary>
    /// Owns the AAR config file (format in MvaConsts.AarConfigFilePath) and the ForceUseAarConfig
    /// value.
    /// </summary>
    public class AarConfigService : IAarConfigService
    {
        #region Private members

        private readonly IRegistryService _registryService;
        private readonly IFileService _fileService;
        private readonly IMvaApplicationInfoHolder _mvaApplicationInfoHolder;

        /// <summary>
        /// Private types that mirror the JSON layout; Json.NET uses their property names as the
        /// JSON keys.
        /// </summary>
        private class AarConfigFile
        {
            public List<AarConfigApp> Apps { get; set; }
        }

        private class AarConfigApp
        {
            public string PackageFamilyName { get; set; }
            public string ModelDisplayName { get; set; }
            public string ModelGuid { get; set; }
            public int Lcid { get; set; }
        }

        #endregion

        #region Constructors

        public AarConfigService(IRegistryService registryService, IFileService fileService, IMvaApplicationInfoHolder mvaApplicationInfoHolder)
            : this(registryService, fileService, mvaApplicationInfoHolder, MvaConsts.AarConfigFilePath)
        {
        }

        /// <summary>
        /// Lets a caller point the service at a file other than the default under
        /// CommonApplicationData.
        /// </summary>
        public AarConfigService(IRegistryService registryService, IFileService fileService, IMvaApplicationInfoHolder mvaApplicationInfoHolder, string aarConfigFilePath)
        {
            _registryService = registryService;
            _fileService = fileService;
            _mvaApplicationInfoHolder = mvaApplicationInfoHolder;
            AarConfigFilePath = aarConfigFilePath;
        }

        #endregion

        #region IAarConfigService members

        public bool IsAarConfigUseForced
        {
            // The value comes back as an object. Only a boxed int equal to 1 reads as true; a
            // missing value, another value kind, or 0 all read as false.
            get => _registryService.GetValue(RegistryHive.LocalMachine, MvaConsts.ForceUseAarConfigKeyPath, MvaConsts.ForceUseAarConfigValueName) as int? == 1;
            set => _registryService.SetValue(RegistryHive.LocalMachine, MvaConsts.ForceUseAarConfigKeyPath, MvaConsts.ForceUseAarConfigValueName, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public string AarConfigFilePath { get; private set; }

        public IEnumerable<MvaAppConfiguration> ReadAarConfig()
        {
            if (!_fileService.FileExists(AarConfigFilePath))
            {
                // Null means there is no file, which is distinct from an empty list for a file
                // with no apps.
                return null;
            }

            var file = JsonConvert.DeserializeObject<AarConfigFile>(_fileService.ReadAllText(AarConfigFilePath));
            // A file whose JSON is null or has no Apps yields an empty list rather than null. Each
            // Lcid is turned into a CultureInfo with user overrides off.
            return (file?.Apps ?? new List<AarConfigApp>())
                .Select(x => new MvaAppConfiguration()
                {
                    Application = _mvaApplicationInfoHolder.ApplicationsInfo.FirstOrDefault(y => y.PackageFamilyName == x.PackageFamilyName),
                    Model = new KeywordActivationModel()
                    {
                        DisplayName = x.ModelDisplayName,
                        Guid = x.ModelGuid,
                        CultureInfo = new CultureInfo(x.Lcid, false)
                    }
                })
                .Where(x => x.Application != null)
                .ToList();
        }

        /// <summary>
        /// Every Model and its CultureInfo are dereferenced, so they must be non-null, which
        /// ModelsConfigValidator checks. An app that is not an MvaAppInfoBase is written with a
        /// null package family name, and ReadAarConfig later drops that entry.
        /// </summary>
        public void WriteAarConfig(IEnumerable<MvaAppConfiguration> appsConfiguration)
        {
            var file = new AarConfigFile()
            {
                Apps = appsConfiguration.Select(x => new AarConfigApp()
                {
                    PackageFamilyName = (x.Application as MvaAppInfoBase)?.PackageFamilyName,
                    ModelDisplayName = x.Model.DisplayName,
                    ModelGuid = x.Model.Guid,
                    Lcid = x.Model.CultureInfo.LCID
                }).ToList()
            };

            // Overwrites the whole file with indented JSON.
            _fileService.WriteAllText(AarConfigFilePath, JsonConvert.SerializeObject(file, Formatting.Indented));
        }

        #endregion
    }
}
