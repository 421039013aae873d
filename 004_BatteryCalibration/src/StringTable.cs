using BatteryCalibration.Properties;

namespace BatteryCalibration
{
    /// <summary>
    /// The UI strings, taken from Properties/Resources for the current UI culture.
    /// </summary>
    public class StringTable
    {
        public StringTable()
        {
        }

        public string this[string name]
        {
            get { return Resources.ResourceManager.GetString(name, Resources.Culture); }
        }
    }
}
