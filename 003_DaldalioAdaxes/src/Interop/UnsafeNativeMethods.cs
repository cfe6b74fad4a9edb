using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The Windows API functions of logon, user profiles, network shares, user accounts and shell file
	/// operations that the code calls.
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
		/// Frees a buffer that a network management function allocated (lmapibuf.h).
		/// </summary>
		[DllImport("netapi32.dll", SetLastError = true)]
		public static extern int NetApiBufferFree(IntPtr Buffer);

		/// <summary>
		/// Shares a server resource (lmshare.h); returns NERR_Success (0) or an error code.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int NetShareAdd(string servername, int level, IntPtr buf, out int parm_err);

		/// <summary>
		/// Deletes a share name from a server (lmshare.h); the last argument is reserved, zero.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int NetShareDel(string servername, string netname, int reserved);

		/// <summary>
		/// Lists the shared resources of a server (lmshare.h); the buffer is freed with NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int NetShareEnum(string servername, int level, out IntPtr bufptr, uint prefmaxlen,
			out int entriesread, out int totalentries, ref int resume_handle);

		/// <summary>
		/// Reads one share of a server (lmshare.h); the buffer is freed with NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int NetShareGetInfo(string servername, string netname, int level, out IntPtr bufptr);

		/// <summary>
		/// Length in bytes of a valid security descriptor (securitybaseapi.h).
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern int GetSecurityDescriptorLength(IntPtr pSecurityDescriptor);

		/// <summary>
		/// Changes a user's password on a server or domain (lmaccess.h); returns NERR_Success (0) or an error code.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern uint NetUserChangePassword(string domainname, string username, string oldpassword, string newpassword);

		/// <summary>
		/// Sets the parameters of a user account (lmaccess.h); returns NERR_Success (0) or an error code.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern uint NetUserSetInfo(string servername, string username, uint level, IntPtr buf, out int parm_err);

		/// <summary>
		/// Copies or moves file system objects (shellapi.h); returns 0 on success.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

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
