/*
 * Checks HDR's AdobeRGB and MiniLED answers for combinations of a panel ID key under the DISPLAY
 * enumeration and a Windows ReleaseId. Each case writes exactly one panel subkey and the ReleaseId
 * value, then removes both in finally. This keeps cases from seeing each other's panels.
 */
using API_Dynamic;
using Microsoft.Win32;
using Xunit;

namespace Pelravel.Tests.APIDynamic
{
    /// <summary>
    /// HDR reads the panel IDs under the DISPLAY key and the Windows ReleaseId; the test writes both into Mono's registry.
    /// </summary>
    public class HdrTests
    {
        const string Display = @"SYSTEM\CurrentControlSet\Enum\DISPLAY";
        const string CurrentVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// For example, panel AUO278E gives MiniLED on both 1809 and 1803, but AdobeRGB only on
        /// 1809.
        /// </summary>
        [Theory]
        [InlineData("AUO42EB", "1909", true, false)]
        [InlineData("AUO278E", "1809", true, true)]
        [InlineData("AUO278E", "1803", false, true)]
        [InlineData("SDC4145", "2004", false, false)]
        public void PanelIdAndReleaseIdDecideTheChecks(string panel, string releaseId, bool adobeRgb, bool miniLed)
        {
            // Clears panels left by an earlier case so only this case's panel ID exists; false
            // means a missing tree is no error.
            Registry.LocalMachine.DeleteSubKeyTree(Display, false);
            Registry.LocalMachine.CreateSubKey(Display + @"\" + panel).Close();
            // CreateSubKey opens the key if it already exists, so this works whether or not
            // CurrentVersion is present.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CurrentVersion))
                key.SetValue("ReleaseId", releaseId);
            try
            {
                Assert.Equal(adobeRgb, HDR.Check_True_Color_AdobeRGB());
                Assert.Equal(miniLed, HDR.Check_MiniLED());
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so a failed case cannot leave its
                // panel or ReleaseId for the next one.
                Registry.LocalMachine.DeleteSubKeyTree(Display, false);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CurrentVersion))
                    key.DeleteValue("ReleaseId", false);
            }
        }
    }
}
