using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// Texts of Windows error codes (FormatMessage).
	/// </summary>
	public static class ErrorHelper
	{
		private const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
		private const int FORMAT_MESSAGE_FROM_HMODULE = 0x00000800;
		private const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

		/// <summary>
		/// The system text of an error code, looked up in the given module too when its handle is not
		/// zero; null when no text is found.
		/// </summary>
		public static string FormatSystemMessage(int errorCode, IntPtr moduleHandle)
		{
			int flags = FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;
			if (moduleHandle != IntPtr.Zero)
			{
				flags |= FORMAT_MESSAGE_FROM_HMODULE;
			}

			var buffer = new StringBuilder(1024);
			int length = FormatMessage(flags, moduleHandle, errorCode, 0, buffer, buffer.Capacity, IntPtr.Zero);
			if (length == 0)
			{
				return null;
			}

			return buffer.ToString().TrimEnd('\r', '\n', ' ');
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int FormatMessage(int dwFlags, IntPtr lpSource, int dwMessageId, int dwLanguageId,
			StringBuilder lpBuffer, int nSize, IntPtr arguments);
	}
}
