using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

/// <summary>
/// The polymorphic contract of <see cref="DirectoryObjectViewSectionDtoBase"/>: each derived type with its <see cref="SectionType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(AdditionalPropertiesSectionDto), (int)SectionType.AdditionalProperties)]
[JsonDerivedType(typeof(AzureGroupSettingsSectionDto), (int)SectionType.AzureGroupSettings)]
[JsonDerivedType(typeof(ChildObjectsSectionDto), (int)SectionType.ChildObjects)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionDto), (int)SectionType.Properties)]
[JsonDerivedType(typeof(ExchangePropertiesSectionDto), (int)SectionType.ExchangeProperties)]
[JsonDerivedType(typeof(M365PropertiesSectionDto), (int)SectionType.M365Properties)]
[JsonDerivedType(typeof(MemberOfSectionDto), (int)SectionType.MemberOf)]
[JsonDerivedType(typeof(MembersSectionDto), (int)SectionType.Members)]
[JsonDerivedType(typeof(MembershipTypeSectionDto), (int)SectionType.MembershipType)]
[JsonDerivedType(typeof(UnknownDirectoryObjectViewSectionDto), (int)SectionType.Unknown)]
[JsonUnknownDerivedType(typeof(UnknownDirectoryObjectViewSectionDto))]
public interface IStronglyTypedDirectoryObjectViewSection
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	SectionType Type { get; }
}
