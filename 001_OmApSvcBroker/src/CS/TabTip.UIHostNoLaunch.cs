using System.Runtime.InteropServices;

namespace OmApSvcBroker.CS
{
    partial class TabTip
    {
        /// <summary>
        /// With ComImport, new UIHostNoLaunch() creates the COM object with this CLSID.
        /// </summary>
        [ComImport, Guid("4ce576fa-83dc-4F88-951c-9d0782b4e376")]
        class UIHostNoLaunch
        {
        }
    }
}
