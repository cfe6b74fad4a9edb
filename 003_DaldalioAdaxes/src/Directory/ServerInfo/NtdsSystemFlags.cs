using System;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Bits of the 'systemFlags' attribute of attribute and class definitions in the AD schema.
	/// </summary>
	[Flags]
	public enum NtdsSystemFlags
	{
		None = 0,
		Replicated = 0x00000002,
		Constructed = 0x00000004,
		Category1 = 0x00000010,
		// Bits of 'systemFlags' on directory objects (Windows SDK FLAG_* values).
		DomainDisallowMove = 0x04000000,
		DomainDisallowRename = 0x08000000,
		ConfigAllowMove = 0x20000000,
		ConfigAllowRename = 0x40000000,
		DisallowDelete = unchecked((int)0x80000000),
	}
}
