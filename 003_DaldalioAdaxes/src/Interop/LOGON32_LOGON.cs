namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The logon types of LogonUser (winbase.h LOGON32_LOGON_*).
	/// </summary>
	public enum LOGON32_LOGON
	{
		LOGON32_LOGON_INTERACTIVE = 2,
		LOGON32_LOGON_NETWORK = 3,
		LOGON32_LOGON_BATCH = 4,
		LOGON32_LOGON_SERVICE = 5,
		LOGON32_LOGON_UNLOCK = 7,
		LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
		LOGON32_LOGON_NEW_CREDENTIALS = 9,
	}
}
