namespace IXTERIO {
	using System;
	using System.Management;
	using System.Text;
	using LogWriter_GALVOVIK;
	using NB_Support;

	/// <summary>
	/// Calls the notebook's WMI-ACPI method class in root\WMI. The sub-feature byte and the data go
	/// in as one 32-byte package; the status flag and the data come back in another. Calls are
	/// serialised because the firmware handler is not re-entrant, and nothing here throws.
	/// </summary>
	public class WmiAcpiLib2 {
		const string ACPI_SCOPE = @"root\WMI";
		const string ACPI_CLASS = "PELRAVEL_ACPI";
		const int PACKAGE_SIZE = 32;
		static readonly object mLock = new object();

		/// <summary>
		/// Each member names a method of the ACPI class.
		/// </summary>
		public enum Methods {
			Get_WMI = 0x01,
			Get_EC = 0x02,
			Get_Data = 0x03,
			Get = 0x04,
			Set = 0x05,
			PlatformEcInfoPollingRead = 0x06,
			PlatformEcInfoWrite = 0x07,
			PELRAVEL_GET_Obj_Request = 0x08,
			PELRAVEL_SET_Request = 0x09,
			PELRAVEL_GET_Fan_Request = 0x0D,
			PELRAVEL_GET_Temp_Request = 0x0E
		}

		public class InvokeResults {
			public bool InvokeMethodResult;
			public byte Flag;
			public byte[] Data = new byte[PACKAGE_SIZE - 1];
			public string Message = "";
		}

		public int WmiMajorVersion { get; private set; }
		public bool IsTigerLake { get; private set; }
		public string EcFwVersionAndDate { get; private set; }

		/// <summary>
		/// Without the ACPI class the version stays 0 and the EC version empty.
		/// </summary>
		public WmiAcpiLib2() {
			Features.CPU_CodeName cpu = Features.GetCpuTypeByIdentifier();
			IsTigerLake = cpu == Features.CPU_CodeName.TigerLake_H || cpu == Features.CPU_CodeName.TigerLake_U;

			InvokeResults version = InvokeWmiMethod(Methods.Get_WMI, 0, new byte[0]);
			WmiMajorVersion = version.Flag > 0 ? version.Data[0] : 0;

			InvokeResults ec = InvokeWmiMethod(Methods.Get_EC, 0, new byte[0]);
			EcFwVersionAndDate = ec.Flag > 0 ? Encoding.ASCII.GetString(ec.Data).Split('\0')[0].Trim() : "";
		}

		public InvokeResults InvokeWmiMethod(Methods method, byte subFeature, byte[] data) {
			InvokeResults results = new InvokeResults();
			lock (mLock) {
				try {
					byte[] package = new byte[PACKAGE_SIZE];
					package[0] = subFeature;
					Array.Copy(data, 0, package, 1, Math.Min(data.Length, PACKAGE_SIZE - 1));

					using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ACPI_SCOPE, "SELECT * FROM " + ACPI_CLASS)) {
						foreach (ManagementObject acpi in searcher.Get()) {
							ManagementBaseObject inParams = acpi.GetMethodParameters(method.ToString());
							inParams["Data"] = package;
							byte[] output = (byte[])acpi.InvokeMethod(method.ToString(), inParams, null)["Data"];
							results.Flag = output[0];
							Array.Copy(output, 1, results.Data, 0, Math.Min(output.Length - 1, results.Data.Length));
							results.InvokeMethodResult = true;
							return results;
						}
					}
					results.Message = ACPI_CLASS + " not found";
				} catch (Exception e) {
					results.Message = e.Message;
				}
			}
			LogWriter.GlobalInstance.WriteLine(method + " failed: " + results.Message);
			return results;
		}
	}
}
