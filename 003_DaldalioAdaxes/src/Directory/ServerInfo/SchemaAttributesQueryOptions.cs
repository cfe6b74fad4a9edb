using System;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Options of the attribute queries of the NTDS service schema.
	/// </summary>
	[Flags]
	public enum SchemaAttributesQueryOptions
	{
		None = 0,
		GetRequiredAttributes = 0x0001,
		GetOptionalAttributes = 0x0002,
		IncludeSuperiors = 0x0004,
		RespectContentRule = 0x0008,
		TreatRdnAsRequired = 0x0010,
		IncludeOnlyDefaultUIAttributes = 0x0020,
		DoNotIncludeAdaxesAttributes = 0x0040,
		IncludeAdaxesCustomAttributes = 0x0080,
		GetEverything = GetRequiredAttributes | GetOptionalAttributes | IncludeSuperiors | RespectContentRule,
		SortByName = 0x0100,
	}
}
