using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The file operation passed to SHFileOperation (shellapi.h SHFILEOPSTRUCTW). pFrom and pTo are
	/// lists of names, each list ending in a double null.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct SHFILEOPSTRUCT
	{
		public IntPtr hwnd;
		public FILE_OPERATION_ENUM wFunc;
		public string pFrom;
		public string pTo;
		public FILE_OPERATION_FLAGS fFlags;
		[MarshalAs(UnmanagedType.Bool)]
		public bool fAnyOperationsAborted;
		public IntPtr hNameMappings;
		public string lpszProgressTitle;
	}
}
