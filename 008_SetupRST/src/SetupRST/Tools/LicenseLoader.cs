/*
 * Picks the embedded HTML license that matches the current UI language and region, and stores its
 * text in LicenseContent. LoadLicenseAsync must run before LicenseContent is read; until then it
 * is null. The extractor's resource names are scanned for the license prefix to learn which
 * language tags exist. The current culture is then matched against those tags, and the chosen tag
 * is turned back into the resource name that is extracted.
 */
using Interfaces;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core.EmbeddedResource;

namespace SetupRST.Tools
{
    public class LicenseLoader : ILicenseLoader
    {
        /// <summary>
        /// Resource names have the form prefix.tag.postfix, for example SetupRST.License.de.html;
        /// the untagged SetupRST.License.html is the fallback.
        /// </summary>
        private const string _prefix = "SetupRST.License";
        private const string _postfix = "html";

        public string LicenseContent { get; private set; }

        private readonly IEmbeddedResourceExtractor _embeddedResourceExtractor;

        public LicenseLoader(IEmbeddedResourceExtractor embeddedResourceExtractor)
        {
            _embeddedResourceExtractor = embeddedResourceExtractor;
        }

        public async Task LoadLicenseAsync()
        {
            LicenseContent = await GetLocalizedLicenseAsync();
        }

        private IEnumerable<string> GetSupportedPrefixes()
        {
            var supported = new List<string>();
            var res = _embeddedResourceExtractor.GetEnumerableResources();
            foreach (var item in res)
            {
                if (!item.StartsWith(_prefix))
                {
                    continue;
                }

                // The third dot-separated segment is the tag, so SetupRST.License.de-DE.html gives
                // de-DE. The untagged fallback yields html, which no culture code matches.
                var split = item.Split('.');
                supported.Add(split[2]);
            }

            return supported;
        }

        private async Task<string> GetLocalizedLicenseAsync()
        {
            var tag = GetLicenseTagForCurrnetUILanguage();
            var lName = GetManifestLicenseName(tag);
            return await _embeddedResourceExtractor.ExtractToString(lName);
        }

        private string GetLicenseTagForCurrnetUILanguage()
        {
            var supported = GetSupportedPrefixes();
            var result = string.Empty;
            var uiLanguageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // The region comes from RegionInfo.CurrentRegion, not from the UI culture. So a German
            // UI on an Austrian system forms de-AT, and if only de is embedded, de is chosen.
            var regionCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            var fullISOCode = uiLanguageCode + "-" + regionCode;
            // Chinese skips the supported list and takes the parent culture's IETF tag as is.
            if (uiLanguageCode == "zh")
            {
                result = CultureInfo.CurrentUICulture.Parent.IetfLanguageTag;
            }
            else if (supported.Contains(fullISOCode))
            {
                result = fullISOCode;
            }
            else if (supported.Contains(uiLanguageCode))
            {
                result = uiLanguageCode;
            }
            else if (uiLanguageCode == "no" || uiLanguageCode == "nb" || uiLanguageCode == "nn")
            {
                result = "no";
            }

            return result;
        }

        private string GetManifestLicenseName(string tag)
        {
            // An empty tag, reached when no branch matched, selects the untagged default license.
            if (string.IsNullOrEmpty(tag))
            {
                return _prefix + "." + _postfix;
            }

            return _prefix + "." + tag + "." + _postfix;
        }
    }
}
