/*
 * A confirmation dialog that reports through returnValue whether btn_OK closed it and shows
 * localized text chosen by VGAType. It also offers a WMI check for plug-and-play device names.
 */
using IXTERIO;
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UC_Dynamic;


namespace Feature_Manager
{
	/// <summary>
	/// GPU_Swtich_Window.xaml 的互動邏輯
	/// </summary>
	public partial class GPU_Swtich_Window : Window
	{
		public bool returnValue = false;
		public bool bool_SetShutdown = true;
		public bool bool_TwiceRestart = false;
		bool vgaType = true;
		public bool VGAType
		{
			get
			{
				return vgaType;
			}
			set
			{
				vgaType = value;
				// Every assignment, even of the same value, reloads the label from the
				// MSHybridItem or DiscreteItem resource.
				loadCurrentXMLFile();
			}
		}


		public GPU_Swtich_Window()
		{
			this.InitializeComponent();
			C_Localization.ChangeToSelectedLanguage(C_Localization.GetCurrentUILanguageResourceName(), this);
		}
		private void button_Click(object sender, RoutedEventArgs e)
		{
			// Any button other than btn_OK closes the dialog with returnValue false.
			returnValue = (((Button)sender).Name == "btn_OK" ? true : false);

			this.Close();
		}

		private void loadCurrentXMLFile()
		{

			if (this.VGAType)
			{
				string text = (string)TryFindResource("MSHybridItem");
				lbl_gw_content.Text = text;
			}
			else
			{
				string text = (string)TryFindResource("DiscreteItem");
				lbl_gw_content.Text = text;
			}

		}

		/// <summary>
		/// An empty argument matches any device; otherwise backslashes and single quotes are
		/// escaped for a LIKE '%...%' match. Returns true on the first result, and false when
		/// nothing matches or the WMI query throws.
		/// </summary>
		public bool GetPNPDeviceName(string strSQL_where)
		{
			if (string.IsNullOrEmpty(strSQL_where))
				strSQL_where = "SELECT Name FROM Win32_PnPEntity";
			else
				strSQL_where = "SELECT Name FROM Win32_PnPEntity where Name like '%" + strSQL_where.Replace("\\", "\\\\").Replace("'", "\\'") + "%'";

			try
			{
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", strSQL_where))
				using (ManagementObjectCollection results = searcher.Get())
				{
					foreach (ManagementObject obj in results)
					{
						obj.Dispose();
						return true;
					}
				}
			}
			catch
			{
			}

			return false;
		}

		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws when the left mouse button is no longer pressed, so that exception
			// is swallowed.
			base.OnMouseLeftButtonDown(e);
			// Begin dragging the window
			try
			{
				this.DragMove();
			}
			catch
			{
			}

		}
	}
}
