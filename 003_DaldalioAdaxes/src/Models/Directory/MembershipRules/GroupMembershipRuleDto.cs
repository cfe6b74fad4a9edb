/*
 * Membership rule that selects the members of a referenced group, either all members or only
 * direct ones.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	[Serializable]
	public class GroupMembershipRuleDto : MembershipRuleDto
	{
		public override MembershipRuleType Type => MembershipRuleType.Group;
		
		[Required]
		public DirectoryObjectReferenceDto Group { get; set; }
		
		public bool DirectMembersOnly { get; set; }
	}
}
