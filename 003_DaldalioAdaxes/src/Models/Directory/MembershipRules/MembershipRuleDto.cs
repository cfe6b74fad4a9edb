/*
 * Common base for membership rule DTOs. The abstract Type serves as the legacy discriminator that
 * the polymorphic converter uses to pick the subclass. Every rule also carries Exclude and
 * Disabled flags.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	[Serializable]
	[JsonConverter(typeof(LegacyPolymorphicJsonConverter<MembershipRuleDto, IStronglyTypedMembershipRule>))]
	public abstract class MembershipRuleDto : IStronglyTypedMembershipRule
	{
		[LegacyTypeDiscriminator]
		public abstract MembershipRuleType Type { get; }

		public bool Exclude { get; set; }

		public bool Disabled { get; set; }
	}
}
