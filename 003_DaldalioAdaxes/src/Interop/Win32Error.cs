/*
 * Holds the Win32 error codes that the code compares against or raises, as plain int constants:
 * general system errors, then logon and account errors, then directory service errors.
 */
namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// Win32 error codes (winerror.h), turned into HRESULTs with <see cref="ComHresult.FromWin32"/>.
	/// </summary>
	public static class Win32Error
	{
		public const int ERROR_ACCESS_DENIED = 5;
		public const int ERROR_NOT_READY = 21;
		public const int ERROR_NOT_FOUND = 1168;
		public const int ERROR_CANCELLED = 1223;
		public const int ERROR_ILL_FORMED_PASSWORD = 1324;
		public const int ERROR_PASSWORD_RESTRICTION = 1325;
		/// <summary>
		/// ERROR_LOGON_FAILURE, ERROR_DS_NO_SUCH_OBJECT and ERROR_DS_SERVER_DOWN have the same
		/// values as the Win32ErrorCode constants of the same names or ServerDown, so codes from
		/// either class compare equal.
		/// </summary>
		public const int ERROR_LOGON_FAILURE = 1326;
		public const int ERROR_PASSWORD_EXPIRED = 1330;
		public const int ERROR_ACCOUNT_DISABLED = 1331;
		public const int ERROR_ACCOUNT_LOCKED_OUT = 1909;
		public const int ERROR_OBJECT_ALREADY_EXISTS = 5010;
		public const int ERROR_DS_UNAVAILABLE = 8207;
		public const int ERROR_DS_STRONG_AUTH_REQUIRED = 8232;
		public const int ERROR_DS_NO_SUCH_OBJECT = 8240;
		public const int ERROR_DS_UNWILLING_TO_PERFORM = 8245;
		public const int ERROR_DS_SERVER_DOWN = 8250;
		public const int ERROR_DS_ATT_VAL_ALREADY_EXISTS = 8323;
		public const int ERROR_DS_OBJ_NOT_FOUND = 8333;
	}
}
