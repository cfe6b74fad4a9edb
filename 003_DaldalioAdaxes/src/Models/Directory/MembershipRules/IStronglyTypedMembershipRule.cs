using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules;

/// <summary>
/// The polymorphic contract of <see cref="MembershipRuleDto"/>: each derived type with its <see cref="MembershipRuleType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(ContainerMembershipRuleDto), (int)MembershipRuleType.Container)]
[JsonDerivedType(typeof(GroupMembershipRuleDto), (int)MembershipRuleType.Group)]
[JsonDerivedType(typeof(OwnerMembershipRuleDto), (int)MembershipRuleType.Owner)]
[JsonDerivedType(typeof(SearchQueryMembershipRuleDto), (int)MembershipRuleType.Query)]
[JsonDerivedType(typeof(SpecificObjectMembershipRuleDto), (int)MembershipRuleType.Specific)]
public interface IStronglyTypedMembershipRule
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	MembershipRuleType Type { get; }
}
