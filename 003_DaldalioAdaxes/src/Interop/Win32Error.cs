namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// Win32 error codes (winerror.h), turned into HRESULTs with <see cref="ComHresult.FromWin32"/>.
	/// </summary>
	public static class Win32Error
	{
		public const int ERROR_NOT_READY = 21;
		public const int ERROR_DS_NO_SUCH_OBJECT = 8240;
	}
}
