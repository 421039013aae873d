/*
 * Parses INF text into an IInfDocument. The text is first split into case-insensitive sections of
 * key/value lines. [Version] then gives the driver date and version, class, catalog file and
 * extension id. The first [Manufacturer] line names the models section and its target OS
 * decoration, the models lines give the device ids, and the SourceDisksFiles sections give the
 * file list. Each check throws a SetupException with its own code at the first problem, and
 * InitDocument is called only when all of them pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.Inf;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools.Inf
{
    /// <summary>
    /// Reads [Version] (DriverVer, Class, ClassGuid, CatalogFile, ExtensionId), the first line of
    /// [Manufacturer] ("%Mfg% = Models, NTamd64.10.0...17763"), the device ids of the models section
    /// it names and the files of [SourceDisksFiles*]. Failures throw SetupException with an
    /// InfParser_* code.
    /// </summary>
    public class InfParser : IInfParser
    {
        private readonly IFileSystem _fileSystem;

        public InfParser(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Checks existence and wraps read errors before handing the lines to the text overload.
        /// </summary>
        public IInfDocument Parse(string filePath, IInfDocument doc)
        {
            if(!_fileSystem.File.Exists(filePath))
            {
                throw new SetupException(InternalErrorCode.InfDocument_InfNotExist);
            }

            string[] text;
            try
            {
                text = _fileSystem.File.ReadAllLines(filePath);
            }
            catch(Exception ex)
            {
                throw new SetupException(InternalErrorCode.InfParser_ReadingFileFailed, ex);
            }

            return Parse(text, filePath, doc);
        }

        /// <summary>
        /// Pool-thread wrappers; their exceptions surface when the returned task is awaited.
        /// </summary>
        public Task<IInfDocument> ParseAsync(string[] text, string filePath, IInfDocument doc)
        {
            return Task.Run(() => Parse(text, filePath, doc));
        }

        public Task<IInfDocument> ParseAsync(string filePath, IInfDocument doc)
        {
            return Task.Run(() => Parse(filePath, doc));
        }

        public IInfDocument Parse(string[] text, string filePath, IInfDocument doc)
        {
            if(doc == null)
            {
                throw new SetupException(InternalErrorCode.InfParser_ArgumentIsNull);
            }

            if(text == null || text.Length == 0)
            {
                throw new SetupException(InternalErrorCode.InfParser_TextToParseNullOrEmpty);
            }

            // Sections are built in one pass; GetSection then throws SectionNotFound for a missing
            // [Version] or [Manufacturer] or models section.
            var sections = ReadSections(text);
            var version = GetSection(sections, "Version");

            var driverVer = GetEntry(version, "DriverVer");
            if(string.IsNullOrEmpty(driverVer))
            {
                throw new SetupException(InternalErrorCode.InfParser_DriverVersionLineNullOrEmpty);
            }

            // DriverVer = mm/dd/yyyy,w.x.y.z
            var driverVerParts = driverVer.Split(',').Select(part => part.Trim()).ToArray();
            // A non-empty DriverVer always yields at least one part. "06/21/2006" matches the
            // first format and "6/21/2006" the second; any other order of day and month fails.
            if(!DateTime.TryParseExact(driverVerParts[0], new[] { "MM/dd/yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var driverDate))
            {
                throw new SetupException(InternalErrorCode.InfParser_DriverVersionDateParseFailed);
            }

            if(driverVerParts.Length < 2 || !Version.TryParse(driverVerParts[1], out var driverVersion))
            {
                throw new SetupException(InternalErrorCode.InfParser_DriverVersionParseFailed);
            }

            var className = GetEntry(version, "Class") ?? throw new SetupException(InternalErrorCode.InfParser_DeviceClassEntryNotFound);
            // ClassGuid is only required to be present; its value is not read.
            if(GetEntry(version, "ClassGuid") == null)
            {
                throw new SetupException(InternalErrorCode.InfParser_ClassGuidEntryNotFound);
            }

            // CatalogFile may carry a platform decoration, e.g. CatalogFile.NTamd64.
            var catFile = version.Where(line => line.Key.StartsWith("CatalogFile", StringComparison.OrdinalIgnoreCase))
                .Select(line => line.Value).FirstOrDefault() ?? throw new SetupException(InternalErrorCode.InfParser_CatalogFileEntryNotFound);
            var extensionId = GetEntry(version, "ExtensionId");

            // On an empty section FirstOrDefault yields a default pair with a null Value, which
            // the next check rejects.
            var manufacturer = GetSection(sections, "Manufacturer").FirstOrDefault();
            if(string.IsNullOrEmpty(manufacturer.Value))
            {
                throw new SetupException(InternalErrorCode.InfParser_ManufacturerSectionLineNullOrEmpty);
            }

            // Quotes are already trimmed, so "Models, NTamd64.10.0...17763" splits into "Models"
            // and the decoration; parts after the second are not used.
            var models = manufacturer.Value.Split(',').Select(part => part.Trim()).ToArray();
            if(models[0].Length == 0)
            {
                throw new SetupException(InternalErrorCode.InfParser_SectionNameNullOrEmpty);
            }

            var decoration = models.Length > 1 ? models[1] : null;
            var targetOsVersion = ParseTargetOsVersion(decoration);
            // With that decoration the models section looked up is "Models.NTamd64.10.0...17763";
            // without one it is just "Models".
            var modelsSection = GetSection(sections, decoration == null ? models[0] : models[0] + "." + decoration);
            // "%Desc% = InstallSection, id1, id2": every part after the install section is a device id.
            var deviceIds = modelsSection.SelectMany(line => line.Value.Split(',').Skip(1))
                .Select(id => id.Trim()).Where(id => id.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // The keys of every section whose name starts with SourceDisksFiles, decorated ones
            // such as SourceDisksFiles.amd64 included, are the file names, merged without
            // case-insensitive duplicates.
            var driverFiles = sections.Where(section => section.Key.StartsWith("SourceDisksFiles", StringComparison.OrdinalIgnoreCase))
                .SelectMany(section => section.Value.Select(line => line.Key)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            // ExtensionId stays null when absent; otherwise its text must be in a form Guid.Parse
            // accepts, for example a braced GUID.
            doc.InitDocument(deviceIds, driverVersion, driverDate, className,
                extensionId == null ? (Guid?)null : Guid.Parse(extensionId), filePath, driverFiles, catFile, targetOsVersion);
            return doc;
        }

        /// <summary>
        /// Sections by name (case-insensitive), each a list of key/value lines; comments after ';'
        /// are dropped, and a line without '=' is a key with an empty value.
        /// </summary>
        private static Dictionary<string, List<KeyValuePair<string, string>>> ReadSections(string[] text)
        {
            var sections = new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<string, string>> current = null;
            foreach(var rawLine in text)
            {
                // Everything after the first ';' is cut off before trimming, and a null line is
                // treated as empty.
                var line = (rawLine ?? string.Empty).Split(';')[0].Trim();
                if(line.Length == 0)
                {
                    continue;
                }

                if(line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new List<KeyValuePair<string, string>>();
                    // A repeated header replaces the earlier list with a new one.
                    sections[line.Substring(1, line.Length - 2).Trim()] = current;
                    continue;
                }

                var separator = line.IndexOf('=');
                var key = separator < 0 ? line : line.Substring(0, separator).Trim();
                var value = separator < 0 ? string.Empty : line.Substring(separator + 1).Trim().Trim('"');
                // Lines before the first header have no section and are dropped.
                current?.Add(new KeyValuePair<string, string>(key, value));
            }

            return sections;
        }

        private static List<KeyValuePair<string, string>> GetSection(Dictionary<string, List<KeyValuePair<string, string>>> sections, string name)
        {
            if(!sections.TryGetValue(name, out var section))
            {
                throw new SetupException(InternalErrorCode.InfParser_SectionNotFound);
            }

            return section;
        }

        /// <summary>
        /// The first matching key wins; a missing key gives null, while a key written without '='
        /// gives an empty string.
        /// </summary>
        private static string GetEntry(List<KeyValuePair<string, string>> section, string key)
        {
            return section.Where(line => string.Equals(line.Key, key, StringComparison.OrdinalIgnoreCase))
                .Select(line => line.Value).FirstOrDefault();
        }

        /// <summary>
        /// NT[Architecture][.[OSMajorVersion][.[OSMinorVersion][.[ProductType][.[SuiteMask][.[BuildNumber]]]]]];
        /// no decoration means no restriction.
        /// </summary>
        private static IInfTargetOsVersion ParseTargetOsVersion(string decoration)
        {
            var target = new InfTargetOsVersion { Architecture = InfTargetOsArch.any };
            if(decoration == null)
            {
                return target;
            }

            var parts = decoration.Split('.');
            // More than six parts is more than architecture plus five numbers.
            if(!parts[0].StartsWith("NT", StringComparison.OrdinalIgnoreCase) || parts.Length > 6)
            {
                throw new SetupException(InternalErrorCode.InfParser_TargetOsVersionNotRecognized);
            }

            // Lowercased because Enum.TryParse here compares names case-sensitively; "NT" alone
            // keeps any.
            var architecture = parts[0].Substring(2).ToLowerInvariant();
            if(architecture.Length > 0)
            {
                // TryParse also accepts a numeric string, so IsDefined rejects numbers that are
                // not enum members.
                if(!Enum.TryParse(architecture, out InfTargetOsArch parsed) || !Enum.IsDefined(typeof(InfTargetOsArch), parsed))
                {
                    throw new SetupException(InternalErrorCode.InfParser_TargetOsVersionNotRecognized);
                }

                target.Architecture = parsed;
            }

            // ElementAtOrDefault gives null for numbers the decoration leaves out.
            var numbers = parts.Skip(1).Select(ParseOptionalNumber).ToArray();
            target.MajorVersion = numbers.ElementAtOrDefault(0);
            target.MinorVersion = numbers.ElementAtOrDefault(1);
            target.ProductType = numbers.ElementAtOrDefault(2);
            target.SuiteMask = numbers.ElementAtOrDefault(3);
            target.BuildNumber = numbers.ElementAtOrDefault(4);
            return target;
        }

        /// <summary>
        /// An empty part, as between two dots, means the field is not given.
        /// </summary>
        private static int? ParseOptionalNumber(string text)
        {
            if(text.Length == 0)
            {
                return null;
            }

            // SuiteMask is written in hex (0x...).
            var isHex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            // NumberStyles.None accepts only digits, so a sign or space throws; "0x80" parses as
            // hex to 128, and a bare "0x" leaves nothing to parse and throws.
            if(!int.TryParse(isHex ? text.Substring(2) : text, isHex ? NumberStyles.HexNumber : NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                throw new SetupException(InternalErrorCode.InfParser_TargetOsVersionNotRecognized);
            }

            return number;
        }
    }
}
