/*
 * Reads, recomputes and writes one shift-mode byte in the embedded controller. It uses WmiAcpiLib2
 * when its major version is at least 2, and otherwise sends text requests over a named pipe. Each
 * change takes the same path: GetShiftModeValueInEC reads the byte, CalculateNewShiftModeValueInEC
 * rewrites its top two flag bits and low two mode bits, and SetShiftModeValueInEC writes it back.
 * InitiateShiftMode must run first, because until it clears m_bIsInitializing the CurrentShiftType
 * setter ignores every assignment. After that, setting CurrentShiftType writes at once, or after a
 * two-second one-shot timer when IsS3 is set.
 */
using System;

using System.Diagnostics;
using System.Management;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;
using IXTERIO;
using System.Timers;
using System.Windows;
using System.ComponentModel;

namespace Dragon_Center.Controls.TuneMgr.SetFunction
{
	public class Shift : INotifyPropertyChanged
	{
		/// <summary>
		/// Sends one request to a named pipe and reads one reply in a single call; only the branch
		/// for WMI major versions below 2 uses it.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		private extern static bool CallNamedPipe(
			string lpNamedPipeName,
			IntPtr lpInBuffer,
			UInt32 nInBufferSize,
			IntPtr lpOutBuffer,
			UInt32 nOutBufferSize,
			out UInt32 lpBytesRead,
			UInt32 nTimeOut);

		public enum ECOModes
		{
			ECO_GAMMING = 0, ECO_MOVIE = 1, ECO_PRESENTATION = 2, ECO_OFFICE = 3, ECO_TURBOBATTERY = 4, ECO_DISABLE = 5, BALANCED = 6, HIGH_PERFORMANCE = 7, SAVING = 8,
		}

		/// <summary>
		/// Selects how CalculateNewShiftModeValueInEC rewrites bits 7 and 6 of the byte.
		/// </summary>
		public enum ShiftModeCalcType
		{
			Active, Deactive, ChangeToCurrentShiftType
		}

		/// <summary>
		/// These numeric values are not what goes into the EC byte: ChangeToCurrentShiftType maps
		/// SportMode to 4, ComfortMode to 0, GreenMode to 1, ECO to 2 and User to 3, while
		/// BuildShiftModeValueAccordingToCurrentSettings adds the enum value itself.
		/// </summary>
		public enum ShiftType
		{
			SportMode, ComfortMode, GreenMode, ECO, User, None = -1
		}

		/// <summary>
		/// Stays true until InitiateShiftMode runs; while it is true, the CurrentShiftType setter
		/// returns without storing and the timer callback does not write.
		/// </summary>
		private bool m_bIsInitializing = true;

		/// <summary>
		/// Set from outside this class; while it is true, the timer callback skips its EC write.
		/// </summary>
		public bool m_bIsResuming = false;

		private IXTERIO.WmiAcpiLib2 _wmiAcpiLib2;

		private int m_currentPowerSceme;

		public int CurrentPowerSceme
		{
			get { return m_currentPowerSceme; }
			set { m_currentPowerSceme = value; }
		}

		private const int __MAX_ERROR_COUNT__ = 6; // 之前寫四秒，改為六秒，避免系統cpu上層爆炸執行不到NP Client的timout時間。

		public bool m_bIsShiftModeActivated = false;

		public bool IsShiftModeActivated
		{
			get
			{
				return m_bIsShiftModeActivated;
			}
			// Only turning the flag off touches the EC: it keeps bits 0 and 1, sets bit 7, clears
			// bit 6 and writes the byte back, then sets CurrentShiftType to None, which the write
			// path skips.
			set
			{
				m_bIsShiftModeActivated = value;

				if (!m_bIsShiftModeActivated)
				{
					int currentShiftModeValueInEC = GetShiftModeValueInEC();
					currentShiftModeValueInEC = CalculateNewShiftModeValueInEC(currentShiftModeValueInEC, ShiftModeCalcType.Deactive);

					SetShiftModeValueInEC(currentShiftModeValueInEC);

					if (IsHavingAbilityToSupportShiftMode)
					{
						CurrentShiftType = ShiftType.None;
					}
				}
			}
		}

		private bool m_bIsHavingAbilityToSupportShiftMode = false;

		public bool IsHavingAbilityToSupportShiftMode
		{
			get
			{
				return m_bIsHavingAbilityToSupportShiftMode;
			}
			set
			{
				m_bIsHavingAbilityToSupportShiftMode = value;

				if (value)
				{
					IsSupportShiftMode = true;
				}
				else
				{
					IsSupportShiftMode = true;
				}
			}
		}

		bool isSupportShiftMode = true;

		public bool IsSupportShiftMode
		{
			get
			{
				return isSupportShiftMode;
			}
			set
			{
				isSupportShiftMode = value;
				OnPropertyChanged("IsSupportShiftMode");
			}
		}

		private ShiftType m_currentShiftType = ShiftType.ComfortMode;
		public ShiftType CurrentShiftType
		{
			get
			{
				return m_currentShiftType;
			}
			set
			{
				if (m_bIsInitializing == true)
				{
					return;
				}
				m_currentShiftType = value;
				// Disabling and re-enabling restarts the full 2000 ms countdown, so rapid changes
				// after S3 collapse into one write of the last type; otherwise the write runs
				// synchronously on the caller's thread.
				if (isS3)
				{
					aTimer.Enabled = false;
					aTimer.Enabled = true;
				}
				else
				{
					aTimer_Elapsed(null, null);
				}
			}

		}


		private bool m_bIsDcMode = false;
		public bool IsDcMode
		{
			get { return m_bIsDcMode; }
			set { m_bIsDcMode = value; }
		}

		/// <summary>
		/// Static, so each new Shift replaces the timer that the setters of every instance use.
		/// </summary>
		private static System.Timers.Timer aTimer;

		private string power_Options_GUID;

		private bool supportedIntelOverClock = false;
		public bool SupportedIntelOverClock
		{
			get
			{
				return supportedIntelOverClock;
			}
			set
			{
				supportedIntelOverClock = value;
				OnPropertyChanged("SupportedIntelOverClock");
			}
		}

		private bool isS3 = false;
		public bool IsS3
		{
			get { return isS3; }
			set { isS3 = value; }
		}

		private bool isMeetMode = false;
		public bool IsMeetMode
		{
			get
			{
				return isMeetMode;
			}

			set
			{
				isMeetMode = value;
			}
		}

		private bool isFisrtStart = true;

		/// <summary>
		/// Subscribes to the static SystemEvents.PowerModeChanged to keep IsDcMode current; the
		/// timer starts disabled and fires once per enabling.
		/// </summary>
		public Shift(IXTERIO.WmiAcpiLib2 wmi)
		{
			_wmiAcpiLib2 = wmi;
			// Create a timer with a the call backtime in milliseconds.
			// Set auto reset to false.
			aTimer = new System.Timers.Timer(2000);
			aTimer.Elapsed += new ElapsedEventHandler(aTimer_Elapsed);
			aTimer.AutoReset = false;
			aTimer.Enabled = false;
			SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
		}

		/// <summary>
		/// Writes the current type unless it is None, initialization hasn't finished or a resume is
		/// in progress; isS3 is passed to the calculation and cleared only when a write actually
		/// happens.
		/// </summary>
		private void aTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			aTimer.Enabled = false;
			if (m_currentShiftType != ShiftType.None)
			{
				if (m_bIsInitializing == false && m_bIsResuming == false)
				{
					int currentShiftModeValueInEC = GetShiftModeValueInEC();
					currentShiftModeValueInEC = CalculateNewShiftModeValueInEC(currentShiftModeValueInEC, ShiftModeCalcType.ChangeToCurrentShiftType, isS3);
					isS3 = false;
					SetShiftModeValueInEC(currentShiftModeValueInEC);
				}
			}
		}



		private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			// Check is the PC currently running the power battery or AC power supply

			IsDcMode = System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline;
		}



		/// <summary>
		/// In DC it sets None, which the write path skips; in AC it sets the type returned by
		/// GetShiftTypeFromConfigSettingInAcMode, which is SportMode.
		/// </summary>
		private void ChangeShiftTypeAccordingToAcDc()
		{
			// Setting ModeButton according to the current modes in either AC mode or DC mode

			if (IsHavingAbilityToSupportShiftMode)
			{
				if (m_bIsDcMode)
				{
					// Go to dc mode so set shift to none
					CurrentShiftType = ShiftType.None;
				}
				else
				{
					// Go to ac mode so set shift to shift type in AC mode

					CurrentShiftType = GetShiftTypeFromConfigSettingInAcMode();

				}
			}

		}

		public ShiftType GetShiftTypeFromConfigSettingInAcMode()
		{
			return ShiftType.SportMode;
		}



		/// <summary>
		/// Returns -1 when the version-2 call fails or reports a zero Flag, and the settings-based
		/// value when the pipe path or any call throws. Callers mask the result, so -1 becomes
		/// 0b11000011 = 195 before the new bits go in.
		/// </summary>
		private int GetShiftModeValueInEC()
		{
			var returnValue = -1;

			try
			{

				if (_wmiAcpiLib2.WmiMajorVersion >= 2)
				{
					WmiAcpiLib2.InvokeResults ret = _wmiAcpiLib2.InvokeWmiMethod(WmiAcpiLib2.Methods.Get, 0x00, new byte[6]);

					if (ret.InvokeMethodResult && ret.Flag > 0)
					{
						returnValue = ret.Data[2];
					}
				}
				else
				{
					int methodID = 7;
					string friendlyName = @"PELRAVEL_System";
					System.Threading.Thread.Sleep(500);
					uint pcbresult;
					bool success = false;
					string MSIWMIIO = @"root\WMI:Q:PELRAVEL_System:System:" + methodID.ToString();

					IntPtr pMSIWMIIO = Marshal.StringToHGlobalAnsi(MSIWMIIO);
					IntPtr pResult = Marshal.AllocHGlobal(360);

					success = CallNamedPipe(@"\\.\pipe\simple", pMSIWMIIO, (uint)(MSIWMIIO.Length + 1), pResult, 360, out pcbresult, 0);

					// Up to seven attempts in all, each after a 500 ms sleep, so an unanswered
					// pipe blocks the caller for about 3.5 s.
					int failedCount = 0;
					while (!success && failedCount < __MAX_ERROR_COUNT__)
					{
						System.Threading.Thread.Sleep(500);
						success = CallNamedPipe(@"\\.\pipe\simple", pMSIWMIIO, (uint)(MSIWMIIO.Length + 1), pResult, 360, out pcbresult, 0);
						failedCount++;
					}

					if (success)
					{
						string resultString = Marshal.PtrToStringAnsi(pResult);

						Marshal.FreeHGlobal(pMSIWMIIO);
						Marshal.FreeHGlobal(pResult);

						int parsedResultString = 0;
						// The reply must be a plain integer in invariant culture; any other text
						// falls back to the settings-based value.
						if ((success = int.TryParse(resultString, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedResultString)) == true)
						{
							returnValue = parsedResultString;
						}
						else
						{
							return BuildShiftModeValueAccordingToCurrentSettings();
						}

					}
					else
					{
						Marshal.FreeHGlobal(pMSIWMIIO);
						Marshal.FreeHGlobal(pResult);
						return BuildShiftModeValueAccordingToCurrentSettings();
					}
				}
				return returnValue;
			}
			catch
			{
				return BuildShiftModeValueAccordingToCurrentSettings();
			}
		}

		/// <summary>
		/// Rebuilds the byte from local state when the EC can't be read: bit 7 for support, bit 6
		/// for activation, then the ShiftType value is added. With both flags set and ComfortMode
		/// that gives 192 + 1 = 193; with None it gives 192 - 1 = 191.
		/// </summary>
		private int BuildShiftModeValueAccordingToCurrentSettings()
		{
			int shiftModeValue = 0;

			shiftModeValue = IsHavingAbilityToSupportShiftMode ? (shiftModeValue | (1 << 7)) : (shiftModeValue & (~(1 << 7)));
			shiftModeValue = m_bIsShiftModeActivated ? (shiftModeValue | (1 << 6)) : (shiftModeValue & (~(1 << 6)));

			shiftModeValue &= ((1 << 7) | (1 << 6) | (1 << 1) | (1 << 0));

			shiftModeValue = shiftModeValue + (int)m_currentShiftType;

			return shiftModeValue;

		}

		// Don't use anymore

		private int CalculateNewShiftModeValueInEC(ShiftModeCalcType calcType)
		{
			return 0;

		}

		private int CalculateNewShiftModeValueInEC(int ShiftModeValueInEC)
		{
			int newValue = ShiftModeValueInEC;

			newValue &= 0b11000011; // 解除頻率
			newValue |= 0b10000000; // 頻率控制功能啟動
			newValue |= 0b01000000; // 啟動Shift
			return newValue;

		}

		/// <summary>
		/// Bits 2 to 5 are cleared first. Active and Deactive set bit 7 and set or clear bit 6,
		/// keeping bits 0 and 1. ChangeToCurrentShiftType sets both flags, clears bits 0 and 1 and
		/// adds the type's code. For example, 0b00111101 becomes 0b00000001, then 0b11000000, and
		/// SportMode adds 4, giving 196.
		/// </summary>
		private int CalculateNewShiftModeValueInEC(int ShiftModeValueInEC, ShiftModeCalcType calcType, bool isS3 = false)
		{
			ShiftModeValueInEC &= 0b11000011; // 解除頻率
			switch (calcType)
			{
				case ShiftModeCalcType.Active:

					ShiftModeValueInEC |= 0b10000000; // 頻率控制功能啟動
					ShiftModeValueInEC |= 0b01000000; // 啟動Shift

					break;
				case ShiftModeCalcType.Deactive:

					ShiftModeValueInEC |= 0b10000000; // 頻率控制功能啟動
					ShiftModeValueInEC &= 0b10111111; // 關掉Shift
					break;
				case ShiftModeCalcType.ChangeToCurrentShiftType:

					ShiftModeValueInEC |= 0b11000000; // 頻率控制功能啟動，啟動Shift
					ShiftModeValueInEC &= 0b11111100; // 下方選擇
					// None, or any value not listed, adds nothing, which yields the same byte as
					// ComfortMode.
					switch (m_currentShiftType)
					{
						case ShiftType.SportMode:
							ShiftModeValueInEC += 0b00000100; // Maximum shift mode
							break;
						case ShiftType.ComfortMode:
							// No need to do nothing
							ShiftModeValueInEC = ShiftModeValueInEC;
							break;
						case ShiftType.GreenMode:
							ShiftModeValueInEC += 0b00000001; // Green shift mode
							break;
						case ShiftType.ECO:
							ShiftModeValueInEC += 0b00000010; // ECO Mode
							break;
						case ShiftType.User:
							ShiftModeValueInEC += 0b00000011; // User shift mode
							break;
					}
					break;

			}

			return ShiftModeValueInEC;

		}

		/// <summary>
		/// Each get starts a hidden cmd.exe and returns the token that follows the first token
		/// containing "GUID", or null when there is none. The setter discards its value.
		/// </summary>
		public string Power_Options_GUID
		{
			get
			{
				System.Diagnostics.Process p = new System.Diagnostics.Process();
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
				psi.FileName = "cmd.exe";
				psi.RedirectStandardInput = true;
				psi.RedirectStandardOutput = true;
				psi.UseShellExecute = false;
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				psi.CreateNoWindow = true;
				p.StartInfo = psi;
				p.Start();

				// Disposing the writer closes cmd's standard input, which makes cmd exit, so
				// ReadToEnd below can return.
				using (StreamWriter sw = p.StandardInput)
				{
					if (sw.BaseStream.CanWrite)
					{
						sw.WriteLine("Powercfg -getactivescheme");
					}
				}

				// Splits on single spaces only, so the value must sit in the token directly after
				// the one containing GUID; if no token contains GUID, the getter returns the
				// field.
				string[] GUID_get = p.StandardOutput.ReadToEnd().Split(' ');
				p.WaitForExit();
				p.Dispose();

				bool bool_get = false;
				foreach (string GUID_value in GUID_get)
				{
					if (bool_get == true)
					{
						Guid GUID_bug;
						GUID_bug = Guid.Empty;
						Guid.TryParse(GUID_value, out GUID_bug);
						return GUID_bug.ToString();
					}
					if (GUID_value.Contains("GUID") == true)
					{
						bool_get = true;
					}

				}
				return power_Options_GUID;

			}
			set
			{
			}
		}


		/// <summary>
		/// Only the low 8 bits of the value are written. Failures are printed to the console or
		/// swallowed, so callers never learn whether the write took effect.
		/// </summary>
		private void SetShiftModeValueInEC(int ShiftModeValueInEC)
		{
			int writeValue = ShiftModeValueInEC;

			try
			{
				if (_wmiAcpiLib2.WmiMajorVersion >= 2)
				{
					const byte ECAddress = 0xd2;
					byte[] arrData = new byte[1] { (byte)writeValue };

					WmiAcpiLib2.InvokeResults ret = _wmiAcpiLib2.InvokeWmiMethod(WmiAcpiLib2.Methods.Set, ECAddress, arrData);

					if (ret.InvokeMethodResult && ret.Flag > 0)
					{
					}
					else
					{
						System.Console.WriteLine(string.Format("Failed to write data {0} into EC address 0xD2. ", writeValue) + ret.Message);
					}
				}
				else
				{
					int methodID = 7;
					string friendlyName = @"System";
					uint pcbresult;
					string MSIWMIIO;

					// For a value of 193 the request is root\WMI:S:PELRAVEL_System:System:7:193.
					MSIWMIIO = @"root\WMI:S:PELRAVEL_" + friendlyName + ":" + friendlyName + ":" + methodID.ToString() + ":" + writeValue.ToString();

					IntPtr pMSIWMIIO = Marshal.StringToHGlobalAnsi(MSIWMIIO);
					IntPtr pResult = Marshal.AllocHGlobal(360);

					bool success = CallNamedPipe(@"\\.\pipe\simple", pMSIWMIIO, (uint)(MSIWMIIO.Length + 1), pResult, 360, out pcbresult, 0);

					int failedCount = 0;
					// Up to 13 attempts, 500 ms apart; the reply buffer is freed without being
					// read.
					while (!success && failedCount < 12)
					{
						System.Threading.Thread.Sleep(500);
						success = CallNamedPipe(@"\\.\pipe\simple", pMSIWMIIO, (uint)(MSIWMIIO.Length + 1), pResult, 360, out pcbresult, 0);
						failedCount++;
					}
					Marshal.FreeHGlobal(pMSIWMIIO);
					Marshal.FreeHGlobal(pResult);

				}
			}

			catch (Exception exc)
			{
			}

		}

		#region - OnPropertyChanged -
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Cycles SportMode, ComfortMode, GreenMode and back; ECO, User and None stay unchanged.
		/// Each step goes through the setter, so it has no effect before InitiateShiftMode.
		/// </summary>
		public void SwitchToNextShift()
		{
			switch (m_currentShiftType)
			{
				case ShiftType.SportMode:
					CurrentShiftType = ShiftType.ComfortMode;
					break;
				case ShiftType.ComfortMode:
					CurrentShiftType = ShiftType.GreenMode;
					break;
				case ShiftType.GreenMode:
					CurrentShiftType = ShiftType.SportMode;
					break;
			}
		}

		/// <summary>
		/// Before the first call the setter discards assignments, so the first call writes the
		/// ComfortMode default: 0b11000001 = 193. Setting IsShiftModeActivated to true here doesn't
		/// write; only the final SetShiftModeValueInEC does.
		/// </summary>
		public void InitiateShiftMode(bool isS3 = false)
		{
			// For doing Shift mode initalising
			int currentShiftModeValueInEC = GetShiftModeValueInEC();

			currentShiftModeValueInEC &= 0b11000011;

			IsHavingAbilityToSupportShiftMode = true;
			IsShiftModeActivated = true;

			m_bIsInitializing = false;

			currentShiftModeValueInEC = CalculateNewShiftModeValueInEC(currentShiftModeValueInEC, ShiftModeCalcType.Active);
			currentShiftModeValueInEC = CalculateNewShiftModeValueInEC(currentShiftModeValueInEC, ShiftModeCalcType.ChangeToCurrentShiftType, isS3);
			SetShiftModeValueInEC(currentShiftModeValueInEC);

			m_bIsInitializing = false;
		}

		/// <summary>
		/// Stores the current type as a string value named Shift under a key in HKLM, creating the
		/// key if needed. CreateSubKey sits outside the try, so a failure to open the key reaches
		/// the caller. The stored names differ from the enum names: SportMode is saved as
		/// TurboMode, ComfortMode as SportMode and GreenMode as ComfortMode.
		/// </summary>
		public void ChangeShiftModeUI()
		{

			string Registry_Name = "SOFTWARE\\Wow6432Node\\Dragon Center";
			RegistryKey Register = Registry.LocalMachine;
			RegistryKey generalDirectory = Register.CreateSubKey(Registry_Name);

			#region - Change UI -

			try
			{
				if (m_currentShiftType == ShiftType.None)
				{
					generalDirectory.SetValue("Shift", "None", RegistryValueKind.String);
				}
				else
				{
					switch (m_currentShiftType)
					{
						case ShiftType.SportMode:
							generalDirectory.SetValue("Shift", "TurboMode", RegistryValueKind.String);
							break;
						case ShiftType.ComfortMode:
							generalDirectory.SetValue("Shift", "SportMode", RegistryValueKind.String);
							break;
						case ShiftType.GreenMode:
							generalDirectory.SetValue("Shift", "ComfortMode", RegistryValueKind.String);
							break;
						case ShiftType.User:
							generalDirectory.SetValue("Shift", "User", RegistryValueKind.String);
							break;
						case ShiftType.ECO:
							generalDirectory.SetValue("Shift", "ECO", RegistryValueKind.String);
							break;
					}
				}
			}
			catch (Exception exception)
			{

			}

			#endregion
			generalDirectory.Close();
		}

	}
}
