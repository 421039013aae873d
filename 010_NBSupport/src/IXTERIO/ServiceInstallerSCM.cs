/*
 * Starts, stops, queries and deletes Windows services by name through the advapi32 service control
 * manager calls. Each public method connects to the local manager and opens the service with only
 * the access rights its calls need. It then closes both handles in nested finally blocks, the
 * service handle first. Start and stop return only once WaitForState has polled QueryState into
 * the wanted state. A failing native call becomes an ApplicationException carrying the Win32
 * error, and a state not reached in time becomes a TimeoutException, except in GetServiceStatus,
 * which reports an unopenable service as NotFound.
 */
namespace IXTERIO {
	using System;
	using System.Runtime.InteropServices;
	using System.Threading;

	/// <summary>
	/// Service control through the service control manager (advapi32).
	/// </summary>
	public static class ServiceInstallerSCM {
		const uint SC_MANAGER_CONNECT = 0x0001;
		const uint SERVICE_QUERY_STATUS = 0x0004;
		const uint SERVICE_START = 0x0010;
		const uint SERVICE_STOP = 0x0020;
		const uint DELETE = 0x10000;
		const uint SERVICE_CONTROL_STOP = 1;
		/// <summary>
		/// With the 250 ms sleep in WaitForState, this allows about 120 polls before a
		/// TimeoutException.
		/// </summary>
		const int WaitTimeoutMs = 30000;

		/// <summary>
		/// Mirrors the seven 32-bit fields of the Win32 SERVICE_STATUS in order, so
		/// QueryServiceStatus and ControlService can fill it by reference. dwCurrentState is read
		/// straight into ServiceState, whose values 1 to 7 are the Win32 state codes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct SERVICE_STATUS {
			public int dwServiceType;
			public ServiceState dwCurrentState;
			public int dwControlsAccepted;
			public int dwWin32ExitCode;
			public int dwServiceSpecificExitCode;
			public int dwCheckPoint;
			public int dwWaitHint;
		}

		[DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA", SetLastError = true)]
		static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "OpenServiceA", SetLastError = true)]
		static extern IntPtr OpenService(IntPtr scManager, string serviceName, uint desiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "StartServiceA", SetLastError = true)]
		static extern bool StartService(IntPtr service, int numServiceArgs, string[] serviceArgs);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool ControlService(IntPtr service, uint control, ref SERVICE_STATUS status);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool QueryServiceStatus(IntPtr service, ref SERVICE_STATUS status);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool DeleteService(IntPtr service);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool CloseServiceHandle(IntPtr handle);

		public static ServiceState GetServiceStatus(string serviceName) {
			IntPtr scm = OpenSCManager(SC_MANAGER_CONNECT);
			try {
				IntPtr service = OpenService(scm, serviceName, SERVICE_QUERY_STATUS);
				// A zero handle for any reason, not only a missing service, gives NotFound rather
				// than an exception.
				if ( service == IntPtr.Zero ) { return ServiceState.NotFound; }
				try {
					return QueryState(service);
				} finally {
					CloseServiceHandle(service);
				}
			} finally {
				CloseServiceHandle(scm);
			}
		}

		public static bool ServiceIsInstalled(string serviceName) {
			// Unknown, from a failed status query, still counts as installed.
			return GetServiceStatus(serviceName) != ServiceState.NotFound;
		}

		/// <summary>
		/// Returns once the service runs; throws when it cannot be started or does not reach that state.
		/// </summary>
		public static void StartService(string serviceName) {
			IntPtr scm = OpenSCManager(SC_MANAGER_CONNECT);
			try {
				IntPtr service = OpenExistingService(scm, serviceName, SERVICE_QUERY_STATUS | SERVICE_START);
				try {
					// Calls the native overload with no start arguments; a service that already
					// runs makes this call fail, so it throws.
					if ( !StartService(service, 0, null) ) { throw new ApplicationException("Could not start service " + serviceName + ", error " + Marshal.GetLastWin32Error()); }
					WaitForState(service, ServiceState.Running);
				} finally {
					CloseServiceHandle(service);
				}
			} finally {
				CloseServiceHandle(scm);
			}
		}

		/// <summary>
		/// Returns once the service has stopped; throws when it does not reach that state.
		/// </summary>
		public static void StopService(string serviceName) {
			IntPtr scm = OpenSCManager(SC_MANAGER_CONNECT);
			try {
				IntPtr service = OpenExistingService(scm, serviceName, SERVICE_QUERY_STATUS | SERVICE_STOP);
				try {
					StopService(service);
				} finally {
					CloseServiceHandle(service);
				}
			} finally {
				CloseServiceHandle(scm);
			}
		}

		/// <summary>
		/// Deletes the service from the service control manager, then stops it if it runs (a running
		/// service is marked for deletion and removed once it has stopped, so a service can
		/// uninstall itself).
		/// </summary>
		public static void Uninstall(string serviceName) {
			IntPtr scm = OpenSCManager(SC_MANAGER_CONNECT);
			try {
				IntPtr service = OpenExistingService(scm, serviceName, SERVICE_QUERY_STATUS | SERVICE_STOP | DELETE);
				try {
					if ( !DeleteService(service) ) { throw new ApplicationException("Could not delete service " + serviceName + ", error " + Marshal.GetLastWin32Error()); }
					// Any state but Stopped, including Unknown when the query fails, leads to a
					// stop request, which throws if the stop cannot be sent or not finished in
					// time.
					if ( QueryState(service) != ServiceState.Stopped ) { StopService(service); }
				} finally {
					CloseServiceHandle(service);
				}
			} finally {
				CloseServiceHandle(scm);
			}
		}

		static IntPtr OpenSCManager(uint desiredAccess) {
			// Null machine and database names select the local machine and its active services
			// database.
			IntPtr scm = OpenSCManager(null, null, desiredAccess);
			if ( scm == IntPtr.Zero ) { throw new ApplicationException("Could not connect to the service control manager, error " + Marshal.GetLastWin32Error()); }
			return scm;
		}

		static IntPtr OpenExistingService(IntPtr scm, string serviceName, uint desiredAccess) {
			IntPtr service = OpenService(scm, serviceName, desiredAccess);
			// Unlike GetServiceStatus, a service that cannot be opened here is an error carrying
			// the Win32 code.
			if ( service == IntPtr.Zero ) { throw new ApplicationException("Could not open service " + serviceName + ", error " + Marshal.GetLastWin32Error()); }
			return service;
		}

		static void StopService(IntPtr service) {
			SERVICE_STATUS status = new SERVICE_STATUS();
			// The status this call fills in is not read; the wait below polls for Stopped instead.
			if ( !ControlService(service, SERVICE_CONTROL_STOP, ref status) ) { throw new ApplicationException("Could not stop service, error " + Marshal.GetLastWin32Error()); }
			WaitForState(service, ServiceState.Stopped);
		}

		static ServiceState QueryState(IntPtr service) {
			SERVICE_STATUS status = new SERVICE_STATUS();
			// Unknown never equals the states WaitForState waits for, so a failing query keeps it
			// polling until the deadline.
			if ( !QueryServiceStatus(service, ref status) ) { return ServiceState.Unknown; }
			return status.dwCurrentState;
		}

		static void WaitForState(IntPtr service, ServiceState state) {
			DateTime deadline = DateTime.Now.AddMilliseconds(WaitTimeoutMs);
			while ( QueryState(service) != state ) {
				// The deadline is checked only after a poll that missed the state. So if the poll
				// at 29.9 s misses and the next one, at about 30.15 s, sees the state, the method
				// still returns instead of throwing.
				if ( DateTime.Now > deadline ) { throw new TimeoutException("Service did not reach state " + state); }
				Thread.Sleep(250);
			}
		}
	}
}
