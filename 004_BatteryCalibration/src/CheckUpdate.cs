/*
 * Creates a StringTable when the object is constructed; the constructor does nothing else.
 */
using System.Windows;

namespace BatteryCalibration
{
    public class CheckUpdate
    {
        private StringTable mStrTable = new StringTable();
        public CheckUpdate()
        { 
            ;
        }
    }
}
