/*
 * Membership rule that selects objects under a referenced container. It can limit the result to
 * the listed object types and to direct children only.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	[Serializable]
	public class ContainerMembershipRuleDto : MembershipRuleDto
	{
		public override MembershipRuleType Type => MembershipRuleType.Container;
		
		[Required]
		public DirectoryObjectReferenceDto Container { get; set; }

		public string[] ObjectTypes { get; set; }
		
		public bool DirectChildOnly { get; set; }
	}
}
