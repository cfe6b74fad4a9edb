namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// Win32 error codes (winerror.h) under the names the callers give them, turned into HRESULTs
	/// with <see cref="ComHresult.FromWin32"/>; E_ACCESSDENIED is already an HRESULT.
	/// </summary>
	public static class Win32ErrorCode
	{
		public const int E_ACCESSDENIED = unchecked( (int)0x80070005 );

		// ERROR_LOGON_FAILURE
		public const int ERROR_LOGON_FAILURE = 1326;
		public const int LoginFailure = ERROR_LOGON_FAILURE;

		// RPC_S_SERVER_UNAVAILABLE
		public const int ServerUnavailable = 1722;

		// ERROR_DS_SERVER_DOWN
		public const int ServerDown = 8250;

		public const int ERROR_DS_NO_SUCH_OBJECT = 8240;
	}
}
