using System;
using System.Runtime.InteropServices;

namespace API_Dynamic
{
    #region Enums
    /// <summary>
    /// Values must match the native enum exactly, because they are passed across COM as plain
    /// integers.
    /// </summary>
    public enum SYSTEM_RADIO_STATE // *.idl > SYSTEM_RADIO_STATE
    {
        SRS_RADIO_ENABLED = 0,
        SRS_RADIO_DISABLED = 1,
    }
    #endregion

    #region Interface
    [Guid("6CFDCAB5-FC47-42A5-9241-074B58830E73")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaRadioManager
    {
        /// <summary>
        /// Returns an HRESULT; the collection it hands back is the way to reach each individual
        /// radio.
        /// </summary>
        int GetRadioInstances([MarshalAs(UnmanagedType.Interface)] out IRadioInstanceCollection/*RadioMgrIRadioInstanceCollection*/ ppCollection);

        /// <summary>
        /// Switches every radio at once, whereas SetRadioState on a single instance changes only
        /// that radio.
        /// </summary>
        int OnSystemRadioStateChange(/*In*/ SYSTEM_RADIO_STATE sysRadioState, uint uTimeoutSec);
    }

    [Guid("70AA1C9E-F2B4-4C61-86D3-6B9FB75FD1A2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRadioInstance
    {
        int GetRadioManagerSignature(/*Out*/ out Guid pguidSignature);

        int GetInstanceSignature([Out][MarshalAs(UnmanagedType.BStr)] /*BSTR* pbstrID*/ string pbstrId);

        int GetFriendlyName([In] int lcid, [Out][MarshalAs(UnmanagedType.BStr)] /*BSTR* pbstrName*/ string pbstrName);

        int GetRadioState(/*Out*/ out DEVICE_RADIO_STATE pRadioState);

        int SetRadioState(/*In*/ DEVICE_RADIO_STATE radioState, uint uTimeoutSec);

        bool IsMultiComm();

        bool IsAssociatingDevice();
    }

    [Guid("E5791FAE-5665-4E0C-95BE-5FDE31644185")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRadioInstanceCollection
    {
        /// <summary>
        /// Valid indexes for GetAt run from 0 to the count minus 1.
        /// </summary>
        int GetCount(/*Out*/ out uint pcInstance);

        int GetAt(uint uIndex, [MarshalAs(UnmanagedType.Interface)] out IRadioInstance ppRadioInstance);
    }
    #endregion


}
