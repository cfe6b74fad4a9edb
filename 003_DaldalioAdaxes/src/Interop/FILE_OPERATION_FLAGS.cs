using System;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The options of SHFileOperation (shellapi.h FOF_* values of SHFILEOPSTRUCT.fFlags, a WORD).
	/// </summary>
	[Flags]
	public enum FILE_OPERATION_FLAGS : ushort
	{
		FOF_SILENT = 0x0004,
		FOF_RENAMEONCOLLISION = 0x0008,
		FOF_NOCONFIRMATION = 0x0010,
		FOF_NOCONFIRMMKDIR = 0x0200,
		FOF_NOERRORUI = 0x0400,
	}
}
