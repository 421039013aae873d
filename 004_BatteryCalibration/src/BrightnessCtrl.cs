/*
 * Reads and sets display brightness through the WMI brightness classes in the root\wmi namespace.
 * SetBrightness invokes WmiSetBrightness on every instance of the methods class. GetBrightness
 * queries WmiMonitorBrightness and shows a message box when WMI fails. The two methods share no
 * state, so either can be called without the other.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows;

namespace BatteryCalibration
{
    public class BrightnessCtrl
    {
        public BrightnessCtrl()
        {
        }

        /// <summary>
        /// The value is passed unchanged to every instance. If there are no instances, the loop is
        /// skipped and true is still returned. Only a ManagementException yields false; other
        /// exceptions propagate.
        /// </summary>
        public bool SetBrightness(int Brightness)
        {
            bool success = false;
            try
            {
                ManagementClass mclass = new ManagementClass("WmiMonitorBrightnessMethods");
                mclass.Scope = new ManagementScope(@"\\.\root\wmi");
                ManagementObjectCollection instances = mclass.GetInstances();
                foreach (ManagementObject instance in instances)
                {
                    ManagementBaseObject inParams = instance.GetMethodParameters("WmiSetBrightness");
                    inParams["Brightness"] = Brightness;
                    // Timeout 0 is sent along with the level on each WmiSetBrightness call.
                    inParams["Timeout"] = 0;
                    instance.InvokeMethod("WmiSetBrightness", inParams, null);
                }
                success = true;
            }
            catch (ManagementException e)
            {
                ;
            }
            return success;
        }

        public int GetBrightness()
        {
            // The value stays -1 when no instance is returned or the query throws, so callers can
            // tell failure from a real level.
            int iCurBrightness = -1;
            // define the query (i.e. get all the properties from the monitor brightness class
            try
            {
                var scope = new ManagementScope(@"root\WMI");
                SelectQuery selectQuery = new SelectQuery("SELECT * FROM WmiMonitorBrightness");
                var searcher = new ManagementObjectSearcher(scope, selectQuery);
                ManagementObjectCollection results = searcher.Get();
                foreach (ManagementObject mo in results)
                {
                    // With several monitors, each pass overwrites the result, so the last instance
                    // enumerated wins.
                    iCurBrightness = Convert.ToInt16(mo["CurrentBrightness"]);
                }
            }
            catch (ManagementException ex)
            {
                MessageBox.Show("An error occurred while querying for WMI data: " + ex.Message);
            }
            return iCurBrightness;
        }
    }
}
