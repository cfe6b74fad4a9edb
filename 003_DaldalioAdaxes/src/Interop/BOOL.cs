namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The Win32 BOOL values (minwindef.h).
	/// </summary>
	public enum BOOL
	{
		False = 0,
		True = 1,
	}
}
