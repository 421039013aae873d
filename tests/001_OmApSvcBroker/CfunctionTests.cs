/*
 * Tests Cfunction's registry lookups: which product series is installed, which companion package
 * is present, and the two-week count for AI charging. Each test starts and ends with both key
 * trees removed, since the constructor and Dispose delete them. DeleteSubKeyTree with false does
 * not throw when a tree is absent.
 */
using System;
using Microsoft.Win32;
using OmApSvcBroker.CS;
using Xunit;

namespace Pelravel.Tests.OmApSvcBroker
{
    /// <summary>
    /// Cfunction's answers that come from the registry, written into Mono's registry.
    /// </summary>
    public class CfunctionTests : IDisposable
    {
        const string Pelravel = @"SOFTWARE\WOW6432Node\PELRAVEL";
        const string Packages = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages";

        public CfunctionTests() { Dispose(); }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Pelravel, false);
            Registry.CurrentUser.DeleteSubKeyTree(Packages, false);
        }

        [Fact]
        public void SeriesAndCompanionAppAreFoundInTheRegistry()
        {
            Assert.Equal("", Cfunction.CheckUWPSeriesFromRegistry());
            Registry.LocalMachine.CreateSubKey(Pelravel + @"\Feature Manager\Component\Base Module").Close();
            Assert.Equal("Feature Manager", Cfunction.CheckUWPSeriesFromRegistry());
            Registry.LocalMachine.CreateSubKey(Pelravel + @"\PELRAVEL Center\Component\Base Module").Close();
            // With both series keys present, PELRAVEL Center is the answer.
            Assert.Equal("PELRAVEL Center", Cfunction.CheckUWPSeriesFromRegistry());

            Assert.Equal("", Cfunction.CheckUWPExists());
            Registry.CurrentUser.CreateSubKey(Packages + @"\Microsoft.WindowsCalculator_10.2103.8.0_x64__8wekyb3d8bbwe").Close();
            Assert.Equal("", Cfunction.CheckUWPExists());
            // The expected value is the package name up to the first underscore, joined to the
            // publisher id after the double underscore, with version and architecture dropped.
            Registry.CurrentUser.CreateSubKey(Packages + @"\9426SYVANOINTERNATION.CreatorCenter_2.0.21.0_x64__kzh8wxbdkxb8p").Close();
            // Mono's registry gives key names in lower case.
            Assert.Equal("9426SYVANOINTERNATION.CreatorCenter_kzh8wxbdkxb8p", Cfunction.CheckUWPExists(), ignoreCase: true);
        }

        [Fact]
        public void AIChargingCountsTwoWeeksFromWhenItWasFirstSeen()
        {
            string battery = Pelravel + @"\One Dragon Center\Component\Battery Optimizer";
            Assert.False(Cfunction.AIChargerEnableOver2Weeks(battery));

            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + battery, "BatteryMode", "3");
            // The first call with BatteryMode set only records AIChargerEnabledTime and still
            // returns false.
            Assert.False(Cfunction.AIChargerEnableOver2Weeks(battery));
            Assert.NotNull(Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + battery, "AIChargerEnabledTime", null));
            Assert.False(Cfunction.AIChargerEnableOver2Weeks(battery));

            // A start 15 days back, written in round-trip format, is past two weeks.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + battery, "AIChargerEnabledTime", DateTime.Now.AddDays(-15).ToString("o"));
            Assert.True(Cfunction.AIChargerEnableOver2Weeks(battery));
        }
    }
}
