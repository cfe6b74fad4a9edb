using Daldalio.Adaxes.Models.Directory;
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.BusinessUnits
{
	/// <summary>
	/// Business unit object; Columns may be null when no table columns are requested.
	/// </summary>
	[SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
	public class BusinessUnitDto : DirectoryObjectDto
	{
		/// <summary>
		/// Object columns (properties). Vary depending on an object type and ControlConsole settings.
		/// Optional if TableColumns not specified.<br />
		/// Also compatible with the response from Daldalio.&#8203;Adaxes.&#8203;Sdk.&#8203;MgmtSvcLib.&#8203;Models.&#8203;ADRuleEngine.&#8203;ADRuleGenericDataColumnsPolicyDto and Daldalio.&#8203;Adaxes.&#8203;Sdk.&#8203;MgmtSvcLib.&#8203;Models.&#8203;ADRuleEngine.&#8203;ADRuleGenericDataSelectionCollectionDto, Daldalio.&#8203;Adaxes.&#8203;Sdk.&#8203;MgmtSvcLib.&#8203;Models.&#8203;MultiValueSelection.&#8203;MultiValueSelectionCollectionDto
		/// </summary>
		public ColumnsDto? Columns { get; set; }

		/// <summary>
		/// Sets class adm-BusinessUnit for deserialized instances too.
		/// </summary>
		public BusinessUnitDto()
			: base("adm-BusinessUnit", DirectoryObjectTypeCode.BusinessUnit)
		{ }

		public BusinessUnitDto(Guid guid, string dn)
			: base(guid, dn, "adm-BusinessUnit", DirectoryObjectTypeCode.BusinessUnit)
		{
		}
	}
}
