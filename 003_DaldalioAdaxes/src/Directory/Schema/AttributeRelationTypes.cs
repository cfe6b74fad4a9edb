using System;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Which attribute lists of a class or content rule an attribute is looked for in.
	/// </summary>
	[Flags]
	public enum AttributeRelationTypes
	{
		None = 0,
		Required = 0x0001,
		Optional = 0x0002,
		All = Required | Optional,
	}
}
