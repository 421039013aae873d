/*
 * Declares COM interop bindings for a radio manager: two state enums and three IUnknown-based
 * interfaces. A caller gets an IRadioInstanceCollection from IMediaRadioManager.GetRadioInstances,
 * reads its size with GetCount, and fetches individual IRadioInstance objects with GetAt. Each
 * instance then reports or changes its own DEVICE_RADIO_STATE. Every method keeps PreserveSig, so
 * native status codes come back as return values instead of exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace API_Dynamic
{
    #region Enums
    /// <summary>
    /// These numeric values cross the interop boundary as plain integers, so they must stay equal
    /// to the native definitions.
    /// </summary>
    public enum SYSTEM_RADIO_STATE // *.idl > SYSTEM_RADIO_STATE
    {
        SRS_RADIO_ENABLED = 0,
        SRS_RADIO_DISABLED = 1,
    }

    /// <summary>
    /// GetRadioState returns one of these values and SetRadioState accepts one, so each number must
    /// match the native enum exactly.
    /// </summary>
    public enum DEVICE_RADIO_STATE // *.idl > DEVICE_RADIO_STATE
    {
        DRS_RADIO_ON = 0,
        DRS_SW_RADIO_OFF = 1,
        DRS_HW_RADIO_OFF = 2,
        DRS_SW_HW_RADIO_OFF = 3,
        DRS_HW_RADIO_ON_UNCONTROLLABLE = 4,
        DRS_RADIO_INVALID = 5,
        DRS_HW_RADIO_OFF_UNCONTROLLABLE = 6,
    }
    #endregion

    #region Interface
    /// <summary>
    /// For IUnknown-based interop the declared method order is the vtable order after the three
    /// IUnknown slots, so reordering or inserting methods breaks every call.
    /// </summary>
    [ComImport]
    [Guid("6CFDCAB5-FC47-42A5-9241-074B58830E73")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaRadioManager
    {
        /// <summary>
        /// With PreserveSig the HRESULT comes back as an int and no exception is thrown, so callers
        /// must check it themselves.
        /// </summary>
        [PreserveSig]
        int GetRadioInstances([MarshalAs(UnmanagedType.Interface)] out IRadioInstanceCollection/*RadioMgrIRadioInstanceCollection*/ ppCollection);

        [PreserveSig]
        int OnSystemRadioStateChange(/*In*/ SYSTEM_RADIO_STATE sysRadioState, uint uTimeoutSec);
    }

    [ComImport]
    [Guid("70AA1C9E-F2B4-4C61-86D3-6B9FB75FD1A2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRadioInstance
    {
        [PreserveSig]
        int GetRadioManagerSignature(/*Out*/ out Guid pguidSignature);

        [PreserveSig]
        int GetInstanceSignature([MarshalAs(UnmanagedType.BStr)] /*BSTR* pbstrID*/ out string pbstrId);

        [PreserveSig]
        int GetFriendlyName([In] int lcid, [MarshalAs(UnmanagedType.BStr)] /*BSTR* pbstrName*/ out string pbstrName);

        [PreserveSig]
        int GetRadioState(/*Out*/ out DEVICE_RADIO_STATE pRadioState);

        [PreserveSig]
        int SetRadioState(/*In*/ DEVICE_RADIO_STATE radioState, uint uTimeoutSec);

        /// <summary>
        /// A bool return with PreserveSig is marshaled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [PreserveSig]
        bool IsMultiComm();

        [PreserveSig]
        bool IsAssociatingDevice();
    }

    [ComImport]
    [Guid("E5791FAE-5665-4E0C-95BE-5FDE31644185")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRadioInstanceCollection
    {
        [PreserveSig]
        int GetCount(/*Out*/ out uint pcInstance);

        [PreserveSig]
        int GetAt(uint uIndex, [MarshalAs(UnmanagedType.Interface)] out IRadioInstance ppRadioInstance);
    }
    #endregion


}
