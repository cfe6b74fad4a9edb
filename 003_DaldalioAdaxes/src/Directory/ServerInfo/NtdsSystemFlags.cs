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
	}
}
