/*
 * Plain string-property holders: one names a registry root, key, value name and value; one pairs a
 * WMI property with a value.
 */
namespace TorvoLor
{
    public class JSONRegistry
    {
        public string root { get; set; }
        public string keyName { get; set; }
        public string valueName { get; set; }
        public string value { get; set; }
    }

    public class JSONWMI
    {
        public string property { get; set; }
        public string value { get; set; }
    }
}
