namespace NamedPipeClientLib {
	using System;
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// Physical memory through the service's pipe \\.\pipe\simple: each call is one CallNamedPipe
	/// transaction ("MEM:R:&lt;hex address&gt;" gives the decimal value, "MEM:W:&lt;hex
	/// address&gt;:&lt;hex value&gt;" gives "1"). Nothing here throws.
	/// </summary>
	public static class NativeNamedPipeClient {
		const string PIPE_NAME = @"\\.\pipe\simple";
		const int BUFFER_SIZE = 360;
		const uint TIMEOUT = 1000;

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		static extern bool WaitNamedPipe(string lpNamedPipeName, uint nTimeOut);
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		static extern bool CallNamedPipe(string lpNamedPipeName, byte[] lpInBuffer, uint nInBufferSize, byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesRead, uint nTimeOut);

		/// <summary>
		/// Whether the server's pipe is there, waiting briefly while it is busy; owner is not used.
		/// </summary>
		public static bool ConnectNamedPipeServer(IntPtr owner) {
			try {
				return WaitNamedPipe(PIPE_NAME, TIMEOUT);
			} catch (Exception) {
				return false;
			}
		}

		public static uint ReadMemory(ulong address, out bool success) {
			uint value;
			success = uint.TryParse(Transact("MEM:R:" + address.ToString("X")), out value);
			return value;
		}

		public static bool WriteMemory(ulong address, uint value) {
			return Transact("MEM:W:" + address.ToString("X") + ":" + value.ToString("X")) == "1";
		}

		/// <summary>
		/// The reply, or "" when there is no server, it times out or the call fails.
		/// </summary>
		internal static string Transact(string request) {
			try {
				byte[] input = Encoding.Default.GetBytes(request + "\0");
				byte[] output = new byte[BUFFER_SIZE];
				uint read;
				if (CallNamedPipe(PIPE_NAME, input, (uint)input.Length, output, BUFFER_SIZE, out read, TIMEOUT)) {
					return Encoding.Default.GetString(output, 0, (int)read).Split('\0')[0];
				}
			} catch (Exception) {
			}
			return "";
		}
	}
}
