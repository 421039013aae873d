/*
 * Gates startup with two checks. A second copy started without extra arguments writes "1" to a
 * flag file in the public documents folder and shuts down. A copy without administrator rights
 * relaunches itself through the runas verb with the argument DC_start, then shuts down.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace Feature_Manager
{
	/// <summary>
	/// App.xaml 的互動邏輯
	/// </summary>
	public partial class App : Application
	{


		public static string __TEMP_FOLDER_PATH__ = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\";
		public static string m_sGetElevatedFileName = "FW_DC.txt";

		/// <summary>
		/// The mutex stays referenced by this static field, so the named object lives as long as
		/// the process, and a later launch sees createdNew as false.
		/// </summary>
		static Mutex mutex;
		internal static bool IsAlreadyRunning
		{
			get
			{
				string location = Assembly.GetEntryAssembly().Location;
				FileSystemInfo fileInfo = new FileInfo(location);
				string applicationName = fileInfo.Name.Replace(".exe", "");

				bool createdNew;
				mutex = new Mutex(true, @"Global\" + applicationName, out createdNew);
				if (createdNew)
				{
					mutex.ReleaseMutex();
				}
				return !createdNew;
			}
		}

		public App()
		{
			var args = Environment.GetCommandLineArgs();

			// The elevated relaunch carries DC_start, so it passes this check even while the
			// unelevated process may still hold the mutex.
			if (App.IsAlreadyRunning && args.Count() <= 1)
			{
				File.WriteAllText(__TEMP_FOLDER_PATH__ + m_sGetElevatedFileName, "1");

				Shutdown();
				return;
			}

			// Run as Administrator

			if (!App.IsElevated)
			{
				Process proc = new Process();

				// Relaunches the same executable through the UAC prompt, and the unelevated
				// process then shuts down, also when the prompt is declined.
				proc.StartInfo.FileName = args[0];
				proc.StartInfo.Arguments = "DC_start";
				proc.StartInfo.Verb = "runas";
				try
				{
					proc.Start();
				}
				catch (System.ComponentModel.Win32Exception)
				{
				}
				Shutdown();
			}
		}

		private static bool IsElevated
		{
			get
			{
				return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
			}
		}
	}
}
