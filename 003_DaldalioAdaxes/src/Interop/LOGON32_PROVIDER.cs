namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The logon providers of LogonUser (winbase.h LOGON32_PROVIDER_*).
	/// </summary>
	public enum LOGON32_PROVIDER
	{
		LOGON32_PROVIDER_DEFAULT = 0,
		LOGON32_PROVIDER_WINNT35 = 1,
		LOGON32_PROVIDER_WINNT40 = 2,
		LOGON32_PROVIDER_WINNT50 = 3,
	}
}
