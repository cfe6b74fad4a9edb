using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.BackupRestore.Interop
{
	/// <summary>
	/// Win32 calls of the backup/restore tool: logon and user profile (processors), service
	/// configuration (ServiceInfo) and console window (Program).
	/// </summary>
	internal static class UnsafeNativeMethods
	{
		/// <summary>
		/// Win32 error code reported when a buffer is too small, for example by QueryServiceConfig;
		/// the call also fills in the size it needs.
		/// </summary>
		public const int ERROR_INSUFFICIENT_BUFFER = 122;
		public const int SW_HIDE = 0;

		/// <summary>
		/// LogonUser returns nonzero on success. SetLastError lets the failure code be read through
		/// Marshal.GetLastWin32Error, and the token it returns must be released with CloseHandle.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
			LOGON32_LOGON dwLogonType, LOGON32_PROVIDER dwLogonProvider, ref IntPtr phToken);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("userenv.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool LoadUserProfile(IntPtr hToken, ref ProfileInfo lpProfileInfo);

		[DllImport("userenv.dll", SetLastError = true)]
		public static extern bool UnloadUserProfile(IntPtr hToken, IntPtr hProfile);

		/// <summary>
		/// A call with too small a buffer fails with ERROR_INSUFFICIENT_BUFFER and sets
		/// pcbBytesNeeded; a second call with that size fills the buffer.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool QueryServiceConfig(SafeHandle hService, IntPtr lpServiceConfig, int cbBufSize, out int pcbBytesNeeded);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool FreeConsole();

		/// <summary>
		/// Passing SW_HIDE (0) as nCmdShow hides the window.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// userenv.h PROFILEINFO.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ProfileInfo
		{
			/// <summary>
			/// Must be set to the struct's marshaled size before LoadUserProfile is called, or the
			/// call fails.
			/// </summary>
			public int dwSize;
			public uint dwFlags;
			public string lpUserName;
			public string lpProfilePath;
			public string lpDefaultPath;
			public string lpServerName;
			public string lpPolicyPath;
			/// <summary>
			/// Filled in by LoadUserProfile; this is the handle that UnloadUserProfile takes.
			/// </summary>
			public IntPtr hProfile;
		}

		/// <summary>
		/// PROFILEINFO flags (userenv.h).
		/// </summary>
		[Flags]
		public enum ProfileInfoFlags : uint
		{
			PI_NOUI = 1,
		}

		/// <summary>
		/// winsvc.h QUERY_SERVICE_CONFIG.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct QUERY_SERVICE_CONFIG
		{
			public int dwServiceType;
			public int dwStartType;
			public int dwErrorControl;
			public string lpBinaryPathName;
			public string lpLoadOrderGroup;
			public int dwTagId;
			public string lpDependencies;
			public string lpServiceStartName;
			public string lpDisplayName;
		}
	}
}
