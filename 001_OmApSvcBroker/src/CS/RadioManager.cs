/*
 * Sets or reads the state of each radio exposed by an IMediaRadioManager that the caller passes
 * in; the WLAN and Bluetooth methods run the same code. Each method calls GetRadioInstances, then
 * GetCount, then GetAt for each index. It stops at the first nonzero HRESULT and returns it, so 0
 * means every step succeeded. An exception is caught and its HResult is returned.
 */
using System;
using System.Windows.Forms;
using API_Dynamic;

namespace OmApSvcBroker.CS
{
    public class RadioManager
    {
        /// <summary>
        /// Radios are changed in index order, so if radio k fails, radios before k keep their new
        /// state and later ones are left alone. For example, with three radios and a failure on the
        /// second, the first is already switched. With zero radios nothing is called and 0 is
        /// returned. Every SetRadioState call gets the same second argument, 5.
        /// </summary>
        public static int SetWlanRadioStatus(IMediaRadioManager WLanIMediaRadioManager, DEVICE_RADIO_STATE RadioState)
        {
            int hResult = 0;
            try
            {
                UInt32 nRadioCount = 0;

                IRadioInstanceCollection pRadios;
                hResult = WLanIMediaRadioManager.GetRadioInstances(out pRadios);
                // The early return matters: the calls below would otherwise use a pRadios the
                // manager did not supply.
                if (hResult != 0)
                {
                    return hResult;
                }

                hResult = pRadios.GetCount(out nRadioCount);
                if (hResult != 0)
                {
                    return hResult;
                }

                // The uint index matches the UInt32 count, and a count of 0 skips the loop.
                for (uint i = 0; i < nRadioCount; ++i)
                {
                    IRadioInstance pRadioInstance;
                    hResult = pRadios.GetAt(i, out pRadioInstance);
                    if (hResult != 0)
                    {
                        return hResult;
                    }

                    hResult = pRadioInstance.SetRadioState(RadioState, 5);
                    if (hResult != 0)
                    {
                        return hResult;
                    }
                }

            }
            catch (Exception e) { hResult = e.HResult; }
            return hResult;
        }

        /// <summary>
        /// Same sequence and failure behaviour as SetWlanRadioStatus. Radios set before a failing
        /// index stay changed.
        /// </summary>
        public static int SetBTRadioStatus(IMediaRadioManager BluetoothIMediaRadioManager, DEVICE_RADIO_STATE RadioState)
        {
            int hResult = 0;
            try
            {
                UInt32 nRadioCount = 0;

                IRadioInstanceCollection pRadios;
                hResult = BluetoothIMediaRadioManager.GetRadioInstances(out pRadios);
                if (hResult != 0)
                {
                    return hResult;
                }

                hResult = pRadios.GetCount(out nRadioCount);
                if (hResult != 0)
                {
                    return hResult;
                }

                for (uint i = 0; i < nRadioCount; ++i)
                {
                    IRadioInstance pRadioInstance;
                    hResult = pRadios.GetAt(i, out pRadioInstance);
                    if (hResult != 0)
                    {
                        return hResult;
                    }

                    hResult = pRadioInstance.SetRadioState(RadioState, 5);
                    if (hResult != 0)
                    {
                        return hResult;
                    }
                }
            }
            catch (Exception e)
            {
                // This only changes the local parameter copy, so the caller never sees it; the
                // exception's HRESULT is returned.
                RadioState = DEVICE_RADIO_STATE.DRS_RADIO_ON;
                hResult = e.HResult;
            }
            return hResult;
        }

        /// <summary>
        /// Reports the state of the last radio in the collection, because each pass overwrites
        /// RadioState. With zero radios, or after an exception, the result stays DRS_RADIO_ON; an
        /// exception's HRESULT is returned.
        /// </summary>
        public static int GetWlanRadioStatus(IMediaRadioManager WLanIMediaRadioManager, out DEVICE_RADIO_STATE RadioState)
        {
            int hResult = 0;
            UInt32 nRadioCount = 0;
            UInt32 i = 0;
            // Assigned before the try so the out parameter has a value on every return path. It
            // stays DRS_RADIO_ON when GetRadioInstances or GetCount fails.
            RadioState = DEVICE_RADIO_STATE.DRS_RADIO_ON;
            try
            {
                IRadioInstanceCollection pRadios;
                hResult = WLanIMediaRadioManager.GetRadioInstances(out pRadios);
                if (hResult != 0)
                {
                    return hResult;
                }

                hResult = pRadios.GetCount(out nRadioCount);
                if (hResult != 0)
                {
                    return hResult;
                }

                for (i = 0; i < nRadioCount; ++i)
                {
                    IRadioInstance pRadioInstance;
                    hResult = pRadios.GetAt(i, out pRadioInstance);
                    if (hResult != 0)
                    {
                        return hResult;
                    }

                    // If this call fails for radio k, the early return leaves RadioState with
                    // whatever that failing call wrote.
                    hResult = pRadioInstance.GetRadioState(out RadioState);
                    if (hResult != 0)
                    {
                        return hResult;
                    }

                }
            }
            catch (Exception e)
            {
                RadioState = DEVICE_RADIO_STATE.DRS_RADIO_ON;
                hResult = e.HResult;
            }
            return hResult;
        }

        /// <summary>
        /// Same as GetWlanRadioStatus: returns the last radio's state. It defaults to DRS_RADIO_ON
        /// with zero radios or after an exception.
        /// </summary>
        public static int GetBTRadioStatus(IMediaRadioManager BluetoothIMediaRadioManager, out  DEVICE_RADIO_STATE RadioState)
        {
            int hResult = 0;
            UInt32 nRadioCount = 0;
            UInt32 i = 0;
            RadioState = DEVICE_RADIO_STATE.DRS_RADIO_ON;
            try
            {
                IRadioInstanceCollection pRadios;
                hResult = BluetoothIMediaRadioManager.GetRadioInstances(out pRadios);
                if (hResult != 0)
                {
                    return hResult;
                }

                hResult = pRadios.GetCount(out nRadioCount);
                if (hResult != 0)
                {
                    return hResult;
                }

                for (i = 0; i < nRadioCount; ++i)
                {
                    IRadioInstance pRadioInstance;
                    hResult = pRadios.GetAt(i, out pRadioInstance);
                    if (hResult != 0)
                    {
                        return hResult;
                    }

                    hResult = pRadioInstance.GetRadioState(out RadioState);
                    if (hResult != 0)
                    {
                        return hResult;
                    }

                }
            }
            catch (Exception e)
            {
                RadioState = DEVICE_RADIO_STATE.DRS_RADIO_ON;
                hResult = e.HResult;
            }
            return hResult;
        }
    }
}
