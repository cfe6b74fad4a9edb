/*
 * Membership rule with no settings of its own beyond the shared flags; its type is Owner.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	[Serializable]
	public class OwnerMembershipRuleDto : MembershipRuleDto
	{
		public override MembershipRuleType Type
		{
			get { return MembershipRuleType.Owner; }
		}
	}
}
