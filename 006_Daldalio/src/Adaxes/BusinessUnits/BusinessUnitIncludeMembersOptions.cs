/*
 * Options for IncludeMembers; TreatExcludeRulesAsInclude makes exclude rules add members instead.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.BusinessUnits
{
	public class BusinessUnitIncludeMembersOptions
	{
		public IAdmObject RulesHolder { get; set; }
		public bool TreatExcludeRulesAsInclude { get; set; }
	}
}
