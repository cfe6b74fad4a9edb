/*
 * Selects the concrete view-section DTO from a section's "Type" value, letting the base converter
 * bind the JSON object to that class.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

/// <summary>
/// Converts JSON that represents a Section object to the appropriate instances.
/// </summary>
public class DirectoryObjectViewSectionDtoJsonConverter : AbstractClassConverter<DirectoryObjectViewSectionDtoBase, SectionType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type TryDetermineType(SectionType typeId)
    {
        // All branches return a type, so an unlisted or newly added SectionType value never
        // throws. It deserializes as UnknownDirectoryObjectViewSectionDto, the same type as an
        // explicit Unknown.
        switch (typeId)
        {
            case SectionType.Unknown:
                return typeof(UnknownDirectoryObjectViewSectionDto);
            case SectionType.Properties:
                return typeof(DirectoryPropertiesSectionDto);
            case SectionType.AdditionalProperties:
                return typeof(AdditionalPropertiesSectionDto);
            case SectionType.MemberOf:
                return typeof(MemberOfSectionDto);
            case SectionType.Members:
                return typeof(MembersSectionDto);
            case SectionType.ExchangeProperties:
                return typeof(ExchangePropertiesSectionDto);
            case SectionType.M365Properties:
                return typeof(M365PropertiesSectionDto);
            case SectionType.ChildObjects:
                return typeof(ChildObjectsSectionDto);
            // MembershipType and AzureGroupSettings are the last listed cases. A section type
            // added to SectionType needs a case here to get its own DTO.
            case SectionType.MembershipType:
                return typeof(MembershipTypeSectionDto);
            case SectionType.AzureGroupSettings:
                return typeof(AzureGroupSettingsSectionDto);
            default:
                return typeof(UnknownDirectoryObjectViewSectionDto);
        }
    }
}
