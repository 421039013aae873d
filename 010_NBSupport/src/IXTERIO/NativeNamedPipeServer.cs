namespace IXTERIO {
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Security.AccessControl;
	using System.Text;

	/// <summary>
	/// Serves \\.\pipe\simple for the apps until the thread is aborted: one request and one reply a
	/// connection, message mode. "&lt;scope&gt;:Q:&lt;class&gt;:&lt;property&gt;:&lt;row&gt;" reads and
	/// "&lt;scope&gt;:S:&lt;class&gt;:&lt;property&gt;:&lt;row&gt;:&lt;value&gt;" writes through WMI;
	/// "MEM:R:&lt;hex address&gt;" and "MEM:W:&lt;hex address&gt;:&lt;hex value&gt;" go through WinIO.
	/// Anything else gets "ERROR". Replies end in a NUL and fit in the clients' 360-byte buffer.
	/// </summary>
	public static class NativeNamedPipeServer {
		/// <summary>
		/// The service keeps the instance it builds at start here; the requests do not need it, so it
		/// may be null or replaced at any time.
		/// </summary>
		public static WmiAcpiLib2 _wmiAcpiLib;

		const string PIPE_NAME = @"\\.\pipe\simple";
		const int BUFFER_SIZE = 360;
		const uint PIPE_ACCESS_DUPLEX = 0x3;
		const uint PIPE_TYPE_MESSAGE = 0x4;
		const uint PIPE_READMODE_MESSAGE = 0x2;
		const uint DEFAULT_TIMEOUT = 1000;
		const int ERROR_PIPE_CONNECTED = 535;
		static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		[StructLayout(LayoutKind.Sequential)]
		struct SECURITY_ATTRIBUTES {
			public int nLength;
			public IntPtr lpSecurityDescriptor;
			public bool bInheritHandle;
		}

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		static extern IntPtr CreateNamedPipe(string lpName, uint dwOpenMode, uint dwPipeMode, uint nMaxInstances, uint nOutBufferSize, uint nInBufferSize, uint nDefaultTimeOut, ref SECURITY_ATTRIBUTES lpSecurityAttributes);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool ConnectNamedPipe(IntPtr hNamedPipe, IntPtr lpOverlapped);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool FlushFileBuffers(IntPtr hFile);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool DisconnectNamedPipe(IntPtr hNamedPipe);
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool CloseHandle(IntPtr hObject);

		public static void Run() {
			IntPtr pipe = INVALID_HANDLE_VALUE;
			// The service runs as LocalSystem and the apps as the user, so everyone may read and write.
			RawSecurityDescriptor everyone = new RawSecurityDescriptor("D:(A;;GRGW;;;WD)");
			byte[] descriptor = new byte[everyone.BinaryLength];
			everyone.GetBinaryForm(descriptor, 0);
			GCHandle pinned = GCHandle.Alloc(descriptor, GCHandleType.Pinned);
			try {
				SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
				sa.nLength = Marshal.SizeOf(sa);
				sa.lpSecurityDescriptor = pinned.AddrOfPinnedObject();
				pipe = CreateNamedPipe(PIPE_NAME, PIPE_ACCESS_DUPLEX, PIPE_TYPE_MESSAGE | PIPE_READMODE_MESSAGE, 1, BUFFER_SIZE, BUFFER_SIZE, DEFAULT_TIMEOUT, ref sa);
				if (pipe == INVALID_HANDLE_VALUE) {
					return;
				}

				byte[] request = new byte[BUFFER_SIZE];
				while (true) {
					if (ConnectNamedPipe(pipe, IntPtr.Zero) || Marshal.GetLastWin32Error() == ERROR_PIPE_CONNECTED) {
						uint read, written;
						string reply = ReadFile(pipe, request, BUFFER_SIZE, out read, IntPtr.Zero) ? Answer(Encoding.Default.GetString(request, 0, (int)read).TrimEnd('\0')) : "ERROR";
						byte[] bytes = Encoding.Default.GetBytes(reply + "\0");
						WriteFile(pipe, bytes, (uint)bytes.Length, out written, IntPtr.Zero);
						FlushFileBuffers(pipe);
					}
					DisconnectNamedPipe(pipe);
				}
			} finally {
				if (pipe != INVALID_HANDLE_VALUE) {
					CloseHandle(pipe);
				}
				pinned.Free();
			}
		}

		static string Answer(string request) {
			try {
				string[] parts = request.Split(':');
				string reply = null;
				if (parts[0] == "MEM") {
					ulong address = ulong.Parse(parts[2], NumberStyles.HexNumber);
					uint value;
					if (parts[1] == "R" && WinIO.ReadPhysLong(address, out value)) {
						reply = value.ToString(CultureInfo.InvariantCulture);
					} else if (parts[1] == "W" && WinIO.WritePhysLong(address, uint.Parse(parts[3], NumberStyles.HexNumber))) {
						reply = "1";
					}
				} else if (parts[1] == "Q") {
					reply = WMI.readWMI(parts[0], parts[2], parts[3], int.Parse(parts[4], CultureInfo.InvariantCulture));
				} else if (parts[1] == "S" && WMI.writeWMI(parts[0], parts[2], parts[3], -1, parts[5], int.Parse(parts[4], CultureInfo.InvariantCulture))) {
					reply = "1";
				}
				if (reply != null && Encoding.Default.GetByteCount(reply) < BUFFER_SIZE) {
					return reply;
				}
			} catch (Exception) {
			}
			return "ERROR";
		}
	}
}
