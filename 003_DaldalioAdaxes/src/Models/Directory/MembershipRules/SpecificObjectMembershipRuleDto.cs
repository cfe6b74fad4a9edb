/*
 * Membership rule that names one referenced object directly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	[Serializable]
	public class SpecificObjectMembershipRuleDto : MembershipRuleDto
	{
		public override MembershipRuleType Type => MembershipRuleType.Specific;
		
		[Required]
		public DirectoryObjectReferenceDto Object { get; set; }
	}
}
