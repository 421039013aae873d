namespace IXTERIO {
	using System;
	using System.Globalization;
	using System.Management;
	using LogWriter_GALVOVIK;

	/// <summary>
	/// One property of the row-th instance of a WMI class, rows in query order.
	/// </summary>
	public static class WMI {
		/// <summary>
		/// Type codes of writeWMI: 0 uint32, 2 byte, 3 string; any other code keeps the property's type.
		/// </summary>
		static readonly Type[] TYPES = { typeof(uint), null, typeof(byte), typeof(string) };

		/// <summary>
		/// Connects root\WMI once to see that the provider answers; a failure is only logged.
		/// </summary>
		public static void loadWMI() {
			try {
				new ManagementScope(@"root\WMI").Connect();
			} catch (Exception e) {
				LogWriter.GlobalInstance.WriteLine("loadWMI: " + e.Message);
			}
		}

		/// <summary>
		/// Writes row 0 only: other rows of a class can hold other data (PELRAVEL_Software rows 6 to
		/// 33 are the EC version).
		/// </summary>
		public static bool writeWMI(string scope, string className, string propertyName, int type, string value) {
			return writeWMI(scope, className, propertyName, type, value, 0);
		}

		public static bool writeWMI(string scope, string className, string propertyName, int type, string value, int index) {
			try {
				ManagementObject mo = GetInstance(scope, className, index);
				Type target = type >= 0 && type < TYPES.Length && TYPES[type] != null ? TYPES[type] : mo[propertyName].GetType();
				mo[propertyName] = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				mo.Put();
				return true;
			} catch (Exception e) {
				LogWriter.GlobalInstance.WriteLine("writeWMI " + className + "." + propertyName + "[" + index + "]: " + e.Message);
				return false;
			}
		}

		public static string readWMI(string scope, string className, string propertyName, int index) {
			return Convert.ToString(GetInstance(scope, className, index)[propertyName], CultureInfo.InvariantCulture);
		}

		static ManagementObject GetInstance(string scope, string className, int index) {
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, "SELECT * FROM " + className)) {
				int row = 0;
				foreach (ManagementObject mo in searcher.Get()) {
					if (row++ == index) {
						return mo;
					}
				}
			}
			throw new ArgumentOutOfRangeException("index", className + " has no row " + index);
		}
	}
}
