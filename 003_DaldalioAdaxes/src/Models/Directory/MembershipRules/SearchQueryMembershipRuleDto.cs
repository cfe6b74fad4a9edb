/*
 * Membership rule that selects objects matching search criteria under an optional base object.
 * OneLevel limits the search to the base's immediate children.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	[Serializable]
	public class SearchQueryMembershipRuleDto : MembershipRuleDto
	{
		public override MembershipRuleType Type => MembershipRuleType.Query;
		
		public DirectoryObjectReferenceDto BaseObject { get; set; }
		
		public CriteriaDto Criteria { get; set; }
		
		public bool OneLevel { get; set; }
	}
}
