using System;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Bitwise flags of an object class.
	/// </summary>
	[Flags]
	public enum ObjectClassOptions
	{
		None = 0,
		IsDefunct = 0x0001,
		IsSystemOnly = 0x0002,
		IsArtificial = 0x0004,
		IsNonCreatable = 0x0008,
	}
}
