/*
 * Tests for RadioManager's Bluetooth and WLAN get and set calls, run against a fake manager that
 * is also its own radio collection. RadioManager reaches the radios through GetRadioInstances,
 * GetCount and GetAt, and each radio answers with its own HResult. The tests expect a read to
 * report the last radio visited. They also expect a set to reach every radio until the first
 * nonzero HResult, which is then returned and ends the walk.
 */
using API_Dynamic;
using RadioManager = OmApSvcBroker.CS.RadioManager;
using Xunit;

namespace Pelravel.Tests.OmApSvcBroker
{
    /// <summary>
    /// RadioManager walks the radio instances of a manager; here the manager and its radios are a
    /// test implementation of the API_Dynamic interfaces.
    /// </summary>
    public class RadioManagerTests
    {
        /// <summary>
        /// Fake radio whose every state call returns the configured HResult. A set stores the new
        /// state only when HResult is zero, so a failing radio keeps the state it was built with.
        /// </summary>
        class Radio : IRadioInstance
        {
            public DEVICE_RADIO_STATE State;
            public int HResult;

            public int GetRadioState(out DEVICE_RADIO_STATE pRadioState) { pRadioState = State; return HResult; }
            public int SetRadioState(DEVICE_RADIO_STATE radioState, uint uTimeoutSec) { if (HResult == 0) State = radioState; return HResult; }
            public int GetRadioManagerSignature(out System.Guid pguidSignature) { pguidSignature = System.Guid.Empty; return 0; }
            public int GetInstanceSignature(out string pbstrId) { pbstrId = ""; return 0; }
            public int GetFriendlyName(int lcid, out string pbstrName) { pbstrName = ""; return 0; }
            public bool IsMultiComm() { return false; }
            public bool IsAssociatingDevice() { return false; }
        }

        /// <summary>
        /// Acts as both the media radio manager and the collection it hands out, because
        /// GetRadioInstances returns this. GetCount and GetAt read the Radios array directly, so an
        /// index past its end throws IndexOutOfRangeException.
        /// </summary>
        class Manager : IMediaRadioManager, IRadioInstanceCollection
        {
            public Radio[] Radios;

            public int GetRadioInstances(out IRadioInstanceCollection ppCollection) { ppCollection = this; return 0; }
            public int OnSystemRadioStateChange(SYSTEM_RADIO_STATE sysRadioState, uint uTimeoutSec) { return 0; }
            public int GetCount(out uint pcInstance) { pcInstance = (uint)Radios.Length; return 0; }
            public int GetAt(uint uIndex, out IRadioInstance ppRadioInstance) { ppRadioInstance = Radios[uIndex]; return 0; }
        }

        /// <summary>
        /// The literal is above int.MaxValue, so unchecked is needed to store it as a negative int.
        /// Being negative, it counts as a failing HRESULT.
        /// </summary>
        const int Failed = unchecked((int)0x8007001F);

        [Fact]
        public void TheLastRadioIsReadAndEveryRadioIsSet()
        {
            // The radios are off then on, so a read that keeps the last radio's state yields
            // DRS_RADIO_ON.
            Manager bt = new Manager { Radios = new[] { new Radio { State = DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF }, new Radio { State = DEVICE_RADIO_STATE.DRS_RADIO_ON } } };
            DEVICE_RADIO_STATE state;

            Assert.Equal(0, RadioManager.GetBTRadioStatus(bt, out state));
            Assert.Equal(DEVICE_RADIO_STATE.DRS_RADIO_ON, state);

            // Setting returns 0 only after both radios accept the state, and the read that follows
            // then sees DRS_SW_RADIO_OFF from the last radio.
            Assert.Equal(0, RadioManager.SetBTRadioStatus(bt, DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF));
            Assert.All(bt.Radios, r => Assert.Equal(DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF, r.State));
            Assert.Equal(0, RadioManager.GetBTRadioStatus(bt, out state));
            Assert.Equal(DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF, state);
        }

        [Fact]
        public void TheFirstFailingHResultStopsTheWalk()
        {
            // The middle radio fails with Failed and holds DRS_HW_RADIO_OFF; the two outer radios
            // keep their default state.
            Manager wlan = new Manager { Radios = new[] { new Radio(), new Radio { State = DEVICE_RADIO_STATE.DRS_HW_RADIO_OFF, HResult = Failed }, new Radio() } };
            DEVICE_RADIO_STATE state;

            // Radio 0 is set, radio 1 returns Failed, and the walk stops with that code before
            // reaching radio 2.
            Assert.Equal(Failed, RadioManager.SetWlanRadioStatus(wlan, DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF));
            Assert.Equal(DEVICE_RADIO_STATE.DRS_SW_RADIO_OFF, wlan.Radios[0].State);
            // Radio 2 was never reached, so it still has the default state, which the test expects
            // to be DRS_RADIO_ON.
            Assert.Equal(DEVICE_RADIO_STATE.DRS_RADIO_ON, wlan.Radios[2].State);

            // The failing radio's own answer is what the reader is left with.
            Assert.Equal(Failed, RadioManager.GetWlanRadioStatus(wlan, out state));
            Assert.Equal(DEVICE_RADIO_STATE.DRS_HW_RADIO_OFF, state);
        }
    }
}
