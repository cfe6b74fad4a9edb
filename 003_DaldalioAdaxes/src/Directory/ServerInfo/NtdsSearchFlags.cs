using System;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Bits of the 'searchFlags' attribute of attribute definitions in the AD schema.
	/// </summary>
	[Flags]
	public enum NtdsSearchFlags
	{
		None = 0,
		Indexed = 0x00000001,
		IndexedPerContainer = 0x00000002,
		InAnr = 0x00000004,
		TombstoneKeept = 0x00000008,
		CopyValue = 0x00000010,
		TupleIndexed = 0x00000020,
	}
}
