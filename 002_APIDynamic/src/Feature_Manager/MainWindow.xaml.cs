/*
 * Main window that reads notebook state from WMI and EC helpers on load. Each control then maps to
 * one call: GPU switching through a dialog with an optional shutdown or restart, webcam, S5
 * wake-up, Win/Fn swap, QC and shift mode. Shift is only created in Window_Loaded, so the shift
 * handlers depend on load having run. A one-second timer polls a temp file so that a second launch
 * can bring this window forward.
 */
using API_Dynamic;
using Dragon_Center.Controls.TuneMgr.SetFunction;
using IXTERIO;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UC_Dynamic;

namespace Feature_Manager
{
	/// <summary>
	/// Starts each notebook feature from its control. The work is done by API_Dynamic and Shift.
	/// </summary>
	public partial class MainWindow : Window
	{
		Shift shift;
		DispatcherTimer elevatedFileTimer = new DispatcherTimer();

		public MainWindow()
		{
			this.InitializeComponent();
			C_Localization.ChangeToSelectedLanguage(C_Localization.GetCurrentUILanguageResourceName(), this);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Only the low two bits are shown, so the label reads 0 to 3. A raw 0x06 shows as 2.
			lbl_GPUMode.Content = SCM.LoadWMIValue("PELRAVEL_System", 4) & 0x03;
			// Bit 0x02 drives the box. A raw 0x03 checks it and 0x01 leaves it unchecked.
			chk_Webcam.IsChecked = (SCM.LoadWMIValue("PELRAVEL_Device", 0) & 0x02) != 0;
			lbl_PowerState.Content = SCM.LoadDevicePowerState();
			chk_WinFn.IsChecked = WinAndFnChange.Get_EC_Mem_Flag_Of_WinAndFnKeyChange();
			lbl_AdobeRGB.Visibility = HDR.Check_True_Color_AdobeRGB() ? Visibility.Visible : Visibility.Collapsed;
			lbl_MiniLED.Visibility = HDR.Check_MiniLED() ? Visibility.Visible : Visibility.Collapsed;

			shift = new Shift(new WmiAcpiLib2());
			// The shift mode is initiated before ShowShiftType reads CurrentShiftType.
			shift.InitiateShiftMode();
			ShowShiftType();

			// A second launch writes "1" to this file (see App).
			elevatedFileTimer.Interval = TimeSpan.FromSeconds(1);
			elevatedFileTimer.Tick += elevatedFileTimer_Tick;
			elevatedFileTimer.Start();
		}

		private void btn_GPU_Click(object sender, RoutedEventArgs e)
		{
			GPU_Swtich_Window gpuWindow = new GPU_Swtich_Window();
			gpuWindow.Owner = this;
			// VGAType is true only for the MSHybrid button; the other GPU button passes false.
			gpuWindow.VGAType = (sender == btn_MSHybrid);
			gpuWindow.ShowDialog();
			// Nothing is written if the dialog did not confirm. If both flags are set, shutdown
			// wins over restart, and both run with no delay.
			if (gpuWindow.returnValue)
			{
				SCM.SetWMIValue("Graphics_switch", gpuWindow.VGAType);
				if (gpuWindow.bool_SetShutdown)
				{
					Process.Start("shutdown.exe", "/s /t 0");
				}
				else if (gpuWindow.bool_TwiceRestart)
				{
					Process.Start("shutdown.exe", "/r /t 0");
				}
			}
		}

		private void chk_Webcam_Click(object sender, RoutedEventArgs e)
		{
			SCM.SetWMIValue("Webcam", chk_Webcam.IsChecked == true);
		}

		private void btn_S5Wakeup_Click(object sender, RoutedEventArgs e)
		{
			SCM.SetWMIValue("S5_Wakeup_time", true);
		}

		/// <summary>
		/// A checked box passes false, which sets the swap bit.
		/// </summary>
		private void chk_WinFn_Click(object sender, RoutedEventArgs e)
		{
			// isChangeLoacation false sets the swap bit, true clears it.
			WinAndFnChange.Set_EC_Mem_Flag_Of_WinAndFnKeyChange(chk_WinFn.IsChecked != true);
		}

		private void btn_QC_Click(object sender, RoutedEventArgs e)
		{
			// btn_QCUp passes true and any other sender passes false.
			WinAndFnChange.Set_QC_Function(sender == btn_QCUp);
		}

		private void cmb_Shift_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The index is cast straight to ShiftType, so the combo item order must follow the
			// enum's numeric values.
			shift.CurrentShiftType = (Shift.ShiftType)cmb_Shift.SelectedIndex;
		}

		private void btn_NextShift_Click(object sender, RoutedEventArgs e)
		{
			shift.SwitchToNextShift();
			ShowShiftType();
		}

		/// <summary>
		/// Shows the shift type without sending it to the EC again.
		/// </summary>
		private void ShowShiftType()
		{
			// Without detaching, setting SelectedIndex would fire the handler and assign
			// CurrentShiftType back.
			cmb_Shift.SelectionChanged -= cmb_Shift_SelectionChanged;
			cmb_Shift.SelectedIndex = (int)shift.CurrentShiftType;
			cmb_Shift.SelectionChanged += cmb_Shift_SelectionChanged;
		}

		/// <summary>
		/// Brings the window to the front when a second launch has written "1", then clears the file.
		/// </summary>
		private void elevatedFileTimer_Tick(object sender, EventArgs e)
		{
			string fileName = App.__TEMP_FOLDER_PATH__ + App.m_sGetElevatedFileName;
			try
			{
				// Only an exact "1" counts; content such as "1\r\n" is ignored.
				if (File.Exists(fileName) && File.ReadAllText(fileName) == "1")
				{
					// The file is cleared first so the next tick does not activate the window
					// again.
					File.WriteAllText(fileName, "");
					if (this.WindowState == WindowState.Minimized)
					{
						this.WindowState = WindowState.Normal;
					}
					this.Activate();
					// Toggling Topmost on and off raises the window above the others without
					// pinning it there.
					this.Topmost = true;
					this.Topmost = false;
				}
			}
			catch
			{
			}
		}
	}
}
