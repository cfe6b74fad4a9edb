namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// Win32 error codes (winerror.h) of logon failures and directory refusals, turned into
	/// HRESULTs with <see cref="ComHresult.FromWin32"/>; E_FAIL is already an HRESULT.
	/// </summary>
	public static class COMConstants
	{
		public const int E_FAIL = unchecked( (int)0x80004005 );

		public const int ERROR_LOGON_FAILURE = 1326;
		public const int ERROR_INVALID_LOGON_HOURS = 1328;
		public const int ERROR_PASSWORD_EXPIRED = 1330;
		public const int ERROR_ACCOUNT_DISABLED = 1331;
		public const int ERROR_ACCOUNT_EXPIRED = 1793;
		public const int ERROR_PASSWORD_MUST_CHANGE = 1907;
		public const int ERROR_ACCOUNT_LOCKED_OUT = 1909;
		public const int ERROR_DS_UNWILLING_TO_PERFORM = 8245;
	}
}
