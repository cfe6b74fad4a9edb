using System;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Bitwise flags of an attribute type, kept apart for Azure AD and for on-premise AD.
	/// </summary>
	[Flags]
	public enum AttributeTypeOptions
	{
		None = 0,
		SingleValued = 0x0001,
		CanRead = 0x0002,
		CanWrite = 0x0004,
		CanWriteOnCreate = 0x0008,
		ShouldCopy = 0x0010,
		ShowInAdvancedViewOnly = 0x0020,
	}
}
