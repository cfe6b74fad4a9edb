using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Text;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The Windows API functions the client core calls: computer, user and domain names, domain
	/// controller and site lookup, the local Administrators group members, the ADSI last error and
	/// pointer monikers.
	/// </summary>
	internal static class SafeNativeMethods
	{
		/// <summary>
		/// The name of the local computer in the given format (GetComputerNameEx).
		/// </summary>
		/// <exception cref="Win32Exception">The call failed.</exception>
		public static string GetComputerName(ComputerNameFormat nameFormat)
		{
			int size = 0;
			GetComputerNameEx(nameFormat, null, ref size);
			var buffer = new StringBuilder(size + 1);
			if (!GetComputerNameEx(nameFormat, buffer, ref size))
			{
				throw new Win32Exception();
			}

			return buffer.ToString();
		}

		/// <summary>
		/// The name of the local computer account in the directory, in the given format (GetComputerObjectName).
		/// </summary>
		/// <exception cref="Win32Exception">The call failed.</exception>
		public static string GetComputerName(ExtendedNameFormat nameFormat)
		{
			int size = 0;
			GetComputerObjectName(nameFormat, null, ref size);
			var buffer = new StringBuilder(size + 1);
			if (!GetComputerObjectName(nameFormat, buffer, ref size))
			{
				throw new Win32Exception();
			}

			return buffer.ToString();
		}

		/// <summary>
		/// The name of the user of the current thread, in the given format (GetUserNameEx).
		/// </summary>
		/// <exception cref="Win32Exception">The call failed.</exception>
		public static string GetUserName(ExtendedNameFormat nameFormat)
		{
			int size = 0;
			GetUserNameEx(nameFormat, null, ref size);
			var buffer = new StringBuilder(size + 1);
			if (!GetUserNameEx(nameFormat, buffer, ref size))
			{
				throw new Win32Exception();
			}

			return buffer.ToString();
		}

		/// <summary>
		/// The DNS name of the domain the computer belongs to (DsGetDcName); the local computer when
		/// <paramref name="computerName"/> is null.
		/// </summary>
		/// <exception cref="Win32Exception">No domain controller of the computer's domain was found.</exception>
		public static string GetComputerDomainName(string computerName = null)
		{
			return GetDomainControllerInfo(computerName, null, null, LookupDCFlags.ReturnDnsName).DomainName;
		}

		/// <summary>
		/// The DNS name of a domain given by its NetBIOS name, or null when it cannot be looked up.
		/// </summary>
		public static string NormalizeDomainName(string flatDomainName)
		{
			IntPtr info;
			int error = DsGetDcName(null, flatDomainName, IntPtr.Zero, null,
				(int)(LookupDCFlags.IsFlatName | LookupDCFlags.ReturnDnsName), out info);
			if (error != 0)
			{
				return null;
			}

			try
			{
				return ReadDomainControllerInfo(info).DomainName;
			}
			finally
			{
				NetApiBufferFree(info);
			}
		}

		/// <summary>
		/// Finds a domain controller (DsGetDcName).
		/// </summary>
		/// <exception cref="Win32Exception">No domain controller was found.</exception>
		public static DomainControllerInfo GetDomainControllerInfo(string computerName, string domainName, string siteName, LookupDCFlags flags)
		{
			IntPtr info;
			int error = DsGetDcName(computerName, domainName, IntPtr.Zero, siteName, (int)flags, out info);
			if (error != 0)
			{
				throw new Win32Exception(error);
			}

			try
			{
				return ReadDomainControllerInfo(info);
			}
			finally
			{
				NetApiBufferFree(info);
			}
		}

		/// <summary>
		/// The site of the computer (DsGetSiteName); the local computer when <paramref name="computerName"/>
		/// is null. Null when the computer is in no site.
		/// </summary>
		public static string GetSiteName(string computerName)
		{
			IntPtr siteName;
			int error = DsGetSiteName(computerName, out siteName);
			if (error != 0)
			{
				return null;
			}

			try
			{
				return Marshal.PtrToStringUni(siteName);
			}
			finally
			{
				NetApiBufferFree(siteName);
			}
		}

		/// <summary>
		/// The members of the local Administrators group of the local computer (NetLocalGroupGetMembers).
		/// </summary>
		/// <exception cref="Win32Exception">The call failed.</exception>
		public static ICollection<Sid> GetLocalAdministratorMembers()
		{
			// The group is found by its well-known SID, so a localized group name works too.
			string groupName = ((NTAccount)new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null)
				.Translate(typeof(NTAccount))).Value;
			int separator = groupName.IndexOf('\\');
			if (separator >= 0)
			{
				groupName = groupName.Substring(separator + 1);
			}

			IntPtr buffer;
			int entriesRead;
			int totalEntries;
			IntPtr resumeHandle = IntPtr.Zero;
			int error = NetLocalGroupGetMembers(null, groupName, 0, out buffer, MaxPreferredLength,
				out entriesRead, out totalEntries, ref resumeHandle);
			if (error != 0)
			{
				throw new Win32Exception(error);
			}

			try
			{
				// Level 0 returns LOCALGROUP_MEMBERS_INFO_0 entries, each holding only a SID pointer.
				var members = new List<Sid>(entriesRead);
				for (int i = 0; i < entriesRead; i++)
				{
					members.Add(new Sid(Marshal.ReadIntPtr(buffer, i * IntPtr.Size)));
				}

				return members;
			}
			finally
			{
				NetApiBufferFree(buffer);
			}
		}

		/// <summary>
		/// Sends a message with a string parameter to a window (user32 SendMessage).
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, string lParam);

		/// <summary>
		/// Sets a window's show state (user32 ShowWindow).
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

		/// <summary>
		/// The show states of ShowWindow (SW_*).
		/// </summary>
		public enum WindowShowStyle
		{
			Hide = 0,
			ShowNormal = 1,
			Show = 5,
		}

		[DllImport("activeds.dll", CharSet = CharSet.Unicode)]
		public static extern int ADsGetLastError(out int lpError, StringBuilder lpErrorBuf, int dwErrorBufLen,
			StringBuilder lpNameBuf, int dwNameBufLen);

		[DllImport("activeds.dll", CharSet = CharSet.Unicode)]
		public static extern void ADsSetLastError(int dwErr, string pszError, string pszProvider);

		[DllImport("ole32.dll")]
		public static extern int CreatePointerMoniker([MarshalAs(UnmanagedType.IUnknown)] object punk, out IMoniker ppmk);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr GetModuleHandle(string lpModuleName);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetComputerNameEx(ComputerNameFormat nameType, StringBuilder lpBuffer, ref int nSize);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool GetComputerObjectName(ExtendedNameFormat nameFormat, StringBuilder lpNameBuffer, ref int nSize);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool GetUserNameEx(ExtendedNameFormat nameFormat, StringBuilder lpNameBuffer, ref int nSize);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int DsGetDcName(string computerName, string domainName, IntPtr domainGuid, string siteName,
			int flags, out IntPtr domainControllerInfo);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int DsGetSiteName(string computerName, out IntPtr siteName);

		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr buffer);

		// MAX_PREFERRED_LENGTH: the function allocates as much as the data needs.
		private const int MaxPreferredLength = -1;

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetLocalGroupGetMembers(string servername, string localgroupname, int level,
			out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, ref IntPtr resumehandle);

		private static DomainControllerInfo ReadDomainControllerInfo(IntPtr info)
		{
			var native = (DOMAIN_CONTROLLER_INFO)Marshal.PtrToStructure(info, typeof(DOMAIN_CONTROLLER_INFO));
			return new DomainControllerInfo(native.DomainControllerName, native.DomainControllerAddress, native.DomainGuid,
				native.DomainName, native.DnsForestName, native.Flags, native.DcSiteName, native.ClientSiteName);
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct DOMAIN_CONTROLLER_INFO
		{
			public string DomainControllerName;
			public string DomainControllerAddress;
			public int DomainControllerAddressType;
			public Guid DomainGuid;
			public string DomainName;
			public string DnsForestName;
			public int Flags;
			public string DcSiteName;
			public string ClientSiteName;
		}
	}
}
