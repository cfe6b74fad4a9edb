namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The facility codes of HRESULT values (winerror.h FACILITY_*).
	/// </summary>
	public enum ComFacility
	{
		Null = 0,
		Rpc = 1,
		Dispatch = 2,
		Storage = 3,
		Itf = 4,
		Win32 = 7,
		Windows = 8,
		Sspi = 9,
		Control = 10,
		DirectoryService = 0x25,
	}
}
