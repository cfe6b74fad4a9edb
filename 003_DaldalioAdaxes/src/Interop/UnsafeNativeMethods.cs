using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The Windows API functions of logon and user profiles that the impersonation code calls.
	/// </summary>
	internal static class UnsafeNativeMethods
	{
		/// <summary>
		/// Logs a user on (LogonUser); returns 0 on failure, the error is then in GetLastWin32Error.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
			LOGON32_LOGON dwLogonType, LOGON32_PROVIDER dwLogonProvider, ref IntPtr phToken);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("userenv.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool LoadUserProfile(IntPtr hToken, ref ProfileInfo lpProfileInfo);

		[DllImport("userenv.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool UnloadUserProfile(IntPtr hToken, IntPtr hProfile);

		/// <summary>
		/// The user profile to load (userenv.h PROFILEINFO).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ProfileInfo
		{
			public int dwSize;
			public int dwFlags;
			public string lpUserName;
			public string lpProfilePath;
			public string lpDefaultPath;
			public string lpServerName;
			public string lpPolicyPath;
			public IntPtr hProfile;
		}
	}
}
