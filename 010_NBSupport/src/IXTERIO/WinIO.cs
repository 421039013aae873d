namespace IXTERIO {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// 32-bit physical-memory access through the WinIo driver DLL, opened on first use.
	/// </summary>
	public static class WinIO {
		[DllImport("WinIo64.dll")]
		static extern bool InitializeWinIo();
		[DllImport("WinIo64.dll")]
		static extern void ShutdownWinIo();
		[DllImport("WinIo64.dll")]
		static extern bool GetPhysLong(UIntPtr pbPhysAddr, out uint pdwPhysVal);
		[DllImport("WinIo64.dll")]
		static extern bool SetPhysLong(UIntPtr pbPhysAddr, uint dwPhysVal);

		static readonly object mLock = new object();
		static bool mInitialized;

		static bool Init() {
			if (!mInitialized) {
				mInitialized = InitializeWinIo();
			}
			return mInitialized;
		}

		public static bool ReadPhysLong(ulong address, out uint value) {
			lock (mLock) {
				value = 0;
				return Init() && GetPhysLong(new UIntPtr(address), out value);
			}
		}

		public static bool WritePhysLong(ulong address, uint value) {
			lock (mLock) {
				return Init() && SetPhysLong(new UIntPtr(address), value);
			}
		}

		/// <summary>
		/// Safe before any use and when called twice.
		/// </summary>
		public static void freeWinIO() {
			lock (mLock) {
				if (mInitialized) {
					ShutdownWinIo();
					mInitialized = false;
				}
			}
		}
	}
}
