/*
 * Tests NB_Support.Features against registry contents the tests write themselves. Machine fills in
 * a whole notebook identity under HKLM, and Reset deletes those trees before and after every test
 * so no values carry over. The cases cover IsSupport with its reason strings, the exception list
 * read from the SDK work directory, and processor generation from CPU names, identifiers and force
 * values. They also cover UI platform and CPU code name lookups, and IsSupportPelravelCenter.
 */
using System;
using System.IO;
using Microsoft.Win32;
using NB_Support;
using Xunit;

namespace Pelravel.Tests.NBSupport
{
    /// <summary>
    /// Features reads the notebook's identity from the registry; each test writes it into Mono's registry.
    /// </summary>
    public class FeaturesTests : IDisposable
    {
        const string Pelravel = @"SOFTWARE\WOW6432Node\PELRAVEL";

        public FeaturesTests() { Reset(); }

        public void Dispose() { Reset(); }

        /// <summary>
        /// DeleteSubKeyTree with false does not throw when a key is already absent.
        /// </summary>
        static void Reset()
        {
            foreach (string key in new[] { @"HARDWARE\DESCRIPTION\System", @"SYSTEM\HardwareConfig", Pelravel })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        internal static void Set(string key, string name, object value)
        {
            // CreateSubKey opens the key, or creates it together with any missing parent keys.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                k.SetValue(name, value);
        }

        /// <summary>
        /// Every call rewrites all eight values, so an override from an earlier call, such as a
        /// different enclosure, does not survive into the next one.
        /// </summary>
        static void Machine(string cpu, string product, string identifier = "Intel64 Family 6 Model 999", int enclosure = 10, string maker = "PELRAVEL", string family = "GF Series")
        {
            Set(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString", cpu);
            Set(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "Identifier", identifier);
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "BIOSReleaseDate", "03/15/2020");
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", product);
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardProduct", "MS-1541");
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemFamily", family);
            Set(@"SYSTEM\HardwareConfig\Current", "EnclosureType", enclosure);
            Set(@"SYSTEM\HardwareConfig\Current", "BaseBoardManufacturer", maker);
        }

        [Fact]
        public void IsSupportPassesANewNotebookAndGivesTheReasonOtherwise()
        {
            // With the defaults, enclosure 10 equals the 0x0A named in the reason text, and the
            // maker matches.
            Machine("Intel(R) Core(TM) i7-10870H CPU @ 2.20GHz", "GE66 Raider 10SF");
            Assert.True(Features.IsSupport());

            Machine("Intel(R) Core(TM) i7-10870H CPU @ 2.20GHz", "GE66 Raider 10SF", enclosure: 3);
            Assert.False(Features.IsSupport());
            Assert.Equal("EnclosureType == 3, should be 0x0A or 0x1F", Features.Reason_NotSupportDcCcBcBp);

            Machine("Intel(R) Core(TM) i7-10870H CPU @ 2.20GHz", "GE66 Raider 10SF", maker: "Other Corp");
            Assert.False(Features.IsSupport());
            Assert.StartsWith("Manufacturer = Other Corp is not in the list", Features.Reason_NotSupportDcCcBcBp);

            // An 8th-generation name with no matching rule fails even with a valid enclosure and
            // maker.
            Machine("Intel(R) Core(TM) i7-8750H CPU @ 2.20GHz", "GS65 Stealth 8RF");
            Assert.False(Features.IsSupport());
            Assert.Equal("CPU gen=8 and no matched criteria.", Features.Reason_NotSupportDcCcBcBp);
        }

        [Fact]
        public void IsSupportReadsTheExceptionListFromTheSdkWorkDir()
        {
            string workDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(workDir, "Data"));
            // The product name appears both in a "//" line and in a plain line of NB.dat.
            File.WriteAllText(Path.Combine(workDir, "Data", "NB.dat"), "// comment GS65 Stealth 8RF\r\nGS65 Stealth 8RF\r\n");
            Machine("Intel(R) Core(TM) i7-8750H CPU @ 2.20GHz", "GS65 Stealth 8RF");
            // The WorkDir value points Features at the temporary directory that holds Data\NB.dat.
            Set(Pelravel + @"\One Dragon Center\Component\SDK", "WorkDir", workDir);
            try
            {
                // The same 8th-generation machine that fails in the previous test passes once its
                // product is listed.
                Assert.True(Features.IsSupport());
            }
            finally
            {
                Directory.Delete(workDir, true);
            }
        }

        [Fact]
        public void IntelProcessorGenerationFollowsTheNameRules()
        {
            Machine("", "GS65 Stealth 8RF", identifier: "Intel64 Family 6 Model 154 Stepping 3");
            Assert.Equal(10, Features.GetIntelProcessorGeneration("Intel(R) Core(TM) i7-10870H CPU"));
            Assert.Equal(10, Features.GetIntelProcessorGeneration("Intel(R) Core(TM) i5-1035G4 CPU"));
            Assert.Equal(8, Features.GetIntelProcessorGeneration("Intel(R) Core(TM) i7-8750H CPU"));
            // A name below generation 8 goes by the caller's marketing name, not the registry's.
            Assert.Equal(10, Features.GetIntelProcessorGeneration("Intel(R) Core(TM) i7-7700HQ CPU", "", "Prestige 15 A10SC"));
            // With no identifier argument, the "Genuine" name gives 12 while the registry holds
            // the identifier written at the top of this test. Passing an identifier gives 10
            // instead.
            Assert.Equal(12, Features.GetIntelProcessorGeneration("Intel(R) Genuine 0000 @ 2.6GHz"));
            Assert.Equal(10, Features.GetIntelProcessorGeneration("Intel(R) Genuine 0000 @ 2.6GHz", "", "", "Intel64 Family 6 Model 12"));
            Assert.Equal(9, Features.GetIntelProcessorGeneration("Intel(R) Xeon(R) E-2276M CPU"));
            // A name that no rule recognizes gives -1.
            Assert.Equal(-1, Features.GetIntelProcessorGeneration("Unknown CPU 1234"));
        }

        [Fact]
        public void AmdAndForcedGenerations()
        {
            Machine("", "Bravo 15 A4DDR");
            // These AMD results hold with the default BIOS date of 2020. Moving the date to 2018
            // turns the 4800H result into -1.
            Assert.Equal(11, Features.GetIntelProcessorGeneration("AMD Ryzen 7 4800H with Radeon Graphics"));
            Assert.Equal(10, Features.GetIntelProcessorGeneration("AMD Ryzen 5 2500U with Radeon Graphics"));
            Set(@"HARDWARE\DESCRIPTION\System\BIOS", "BIOSReleaseDate", "03/15/2018");
            Assert.Equal(-1, Features.GetIntelProcessorGeneration("AMD Ryzen 7 4800H with Radeon Graphics"));

            // Force_Pass_CPU under One Dragon Center\NB, given as a string, makes an
            // 8th-generation Intel name report 11.
            Set(Pelravel + @"\One Dragon Center\NB", "Force_Pass_CPU", "2");
            Assert.Equal(11, Features.GetIntelProcessorGeneration("Intel(R) Core(TM) i7-8750H CPU"));
        }

        [Fact]
        public void UiPlatformByGenerationAndMarketingName()
        {
            // GetUiPlatform takes the generation and the marketing name as arguments, and nothing
            // is written to the registry in this test.
            Assert.Equal(1, Features.GetUiPlatform(10, "GE66 Raider 10SF"));
            Assert.Equal(2, Features.GetUiPlatform(10, "Prestige 15 A10SC"));
            Assert.Equal(3, Features.GetUiPlatform(11, "Summit E13 Flip"));
            Assert.Equal(2, Features.GetUiPlatform(11, "Modern 14 B4M"));
            Assert.Equal(3, Features.GetUiPlatform(11, "Modern 15 A11M"));
            Assert.Equal(2, Features.GetUiPlatform(11, "Creator 15 A11UE"));
            Assert.Equal(1, Features.GetUiPlatform(11, "Stealth 15M A11SEK"));
        }

        [Fact]
        public void CpuTypeByIdentifierTakesTheFirstKnownModel()
        {
            Assert.Equal(Features.CPU_CodeName.AlderLake_S, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 151 Stepping 2"));
            Assert.Equal(Features.CPU_CodeName.AlderLake_P, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 154 Stepping 3"));
            Assert.Equal(Features.CPU_CodeName.TigerLake_H, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 141 Stepping 1"));
            Assert.Equal(Features.CPU_CodeName.TigerLake_U, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 140 Stepping 1"));
            Assert.Equal(Features.CPU_CodeName.CometLake_H, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 165 Stepping 2"));
            Assert.Equal(Features.CPU_CodeName.IceLake, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 126 Stepping 5"));
            // A model the lookup does not know maps to OtherProcessor.
            Assert.Equal(Features.CPU_CodeName.OtherProcessor, Features.GetCpuTypeByIdentifier("Intel64 Family 6 Model 158 Stepping 10"));
            // With no argument and the registry emptied by Reset, the result is also
            // OtherProcessor.
            Assert.Equal(Features.CPU_CodeName.OtherProcessor, Features.GetCpuTypeByIdentifier());
        }

        [Fact]
        public void PelravelCenterNeedsANewProcessorAndAMatchingFamily()
        {
            Machine("Intel(R) Core(TM) i7-11800H", "GP66 Leopard 11UG", "Intel64 Family 6 Model 141 Stepping 1");
            // With no arguments, the 11th-generation identity written just above passes.
            Assert.True(Features.IsSupportPelravelCenter());
            Assert.False(Features.IsSupportPelravelCenter("", "", "", "Prestige"));
            Assert.True(Features.IsSupportPelravelCenter("AMD Ryzen 9 5900HX with Radeon Graphics", "", "", "Bravo"));
            // The 5900HX passes and the 5700U fails with the same Bravo family, so the CPU model
            // decides here.
            Assert.False(Features.IsSupportPelravelCenter("AMD Ryzen 7 5700U with Radeon Graphics", "", "", "Bravo"));
            Assert.True(Features.IsSupportPelravelCenter("Intel(R) Core(TM) i7-13700H", "", "", "", "Intel64 Family 6 Model 186"));
            Assert.False(Features.IsSupportPelravelCenter("Intel(R) Core(TM) i7-10870H", "", "", "", "Intel64 Family 6 Model 165"));

            // This Force_Pass_CPU sits under PELRAVEL\NB as a DWORD, a different key from the one
            // in AmdAndForcedGenerations. With it set, the 10th-generation part passes.
            Set(Pelravel + @"\NB", "Force_Pass_CPU", 3);
            Assert.True(Features.IsSupportPelravelCenter("Intel(R) Core(TM) i7-10870H", "", "", "", "Intel64 Family 6 Model 165"));
            // ForcePassPelravelCenterCheck also lets the Prestige family pass.
            Set(Pelravel + @"\NB", "ForcePassPelravelCenterCheck", 1);
            Assert.True(Features.IsSupportPelravelCenter("Intel(R) Core(TM) i7-10870H", "", "", "Prestige", "Intel64 Family 6 Model 165"));

            // Both force values are still set, yet enclosure type 3 fails the check.
            Machine("Intel(R) Core(TM) i7-11800H", "GP66 Leopard 11UG", "Intel64 Family 6 Model 141 Stepping 1", enclosure: 3);
            Assert.False(Features.IsSupportPelravelCenter());
        }
    }
}
