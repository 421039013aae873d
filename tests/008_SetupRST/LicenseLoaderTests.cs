/*
 * Checks the order in which LicenseLoader picks an embedded license: the UI language with the
 * current region, then the language alone, then the default page. The resources come from an
 * assembly built at run time and saved to disk, and each load runs under a temporarily swapped UI
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SetupRST.Tools;
using SetupRST.Tools.EmbeddedResource;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class LicenseLoaderTests
    {
        [Fact]
        public async Task PicksTheUiLanguageLicenseThenTheLanguageThenTheDefault()
        {
            // The loader pairs the UI language with the current region.
            var region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            var extractor = new EmbeddedResourceExtractor(BuildAssembly(new Dictionary<string, string>
            {
                ["SetupRST.License.html"] = "default",
                ["SetupRST.License.de.html"] = "de",
                ["SetupRST.License.fr-" + region + ".html"] = "fr-region"
            }));

            // fr-FR finds the fr-region page because the region comes from the machine, not the
            // culture; de-DE finds only de; and ja-JP finds neither, so it gets the default.
            Assert.Equal("fr-region", await LoadAs("fr-FR", extractor));
            Assert.Equal("de", await LoadAs("de-DE", extractor));
            Assert.Equal("default", await LoadAs("ja-JP", extractor));
        }

        private static async Task<string> LoadAs(string uiCulture, EmbeddedResourceExtractor extractor)
        {
            var previous = Thread.CurrentThread.CurrentUICulture;
            // The culture is set on the current thread and restored in finally, so later tests
            // keep the original.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiCulture);
            try
            {
                var loader = new LicenseLoader(extractor);
                await loader.LoadLicenseAsync();
                return loader.LicenseContent;
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }

        /// <summary>
        /// An assembly on disk whose manifest resources are the given texts.
        /// </summary>
        private static Assembly BuildAssembly(Dictionary<string, string> resources)
        {
            var name = "Licenses" + Guid.NewGuid().ToString("N");
            var directory = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(directory);
            // Save access with a directory lets the builder write the module to disk, and loading
            // it back gives an ordinary file-backed assembly for the extractor.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, directory);
            var module = builder.DefineDynamicModule(name + ".dll", name + ".dll");
            foreach(var resource in resources)
            {
                // Each text becomes a public manifest resource under its exact key, stored as
                // UTF-8 bytes.
                module.DefineManifestResource(resource.Key, new MemoryStream(Encoding.UTF8.GetBytes(resource.Value)), ResourceAttributes.Public);
            }

            builder.Save(name + ".dll");
            return Assembly.LoadFile(Path.Combine(directory, name + ".dll"));
        }
    }
}
