namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The operations of SHFileOperation (shellapi.h FO_* values of SHFILEOPSTRUCT.wFunc).
	/// </summary>
	public enum FILE_OPERATION_ENUM : uint
	{
		FO_MOVE = 0x0001,
		FO_COPY = 0x0002,
	}
}
