/*
 * Chooses the parameter DTO for an item in a properties section from its "Type" value. The base
 * converter then binds the JSON object to that class.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

/// <summary>
/// Converts JSON that represents a propertyInstruction object to the appropriate instances.
/// </summary>
public class DirectoryPropertyParametersDtoJsonConverter : AbstractClassConverter<DirectoryPropertiesSectionItemParamsDto, PropertiesSectionItemType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type TryDetermineType(PropertiesSectionItemType typeId)
    {
        // The base CanConvert matches only DirectoryPropertiesSectionItemParamsDto itself, so this
        // mapping runs when that declared type is read, not when a concrete DTO type is requested.
        switch (typeId)
        {
            // Unknown and the default both map to DirectoryPropertiesSectionItemUnknownParamsDto,
            // so unlisted values deserialize instead of throwing.
            case PropertiesSectionItemType.Unknown:
                return typeof(DirectoryPropertiesSectionItemUnknownParamsDto);
            case PropertiesSectionItemType.AccountOptions:
                return typeof(DirectoryPropertiesSectionItemAccountOptionsParamsDto);
            case PropertiesSectionItemType.Boolean:
                return typeof(DirectoryPropertiesSectionItemBoolParamsDto);
            // Several DTO names differ from the enum: DirectoryObject reads as the Dn DTO, Boolean
            // as Bool, Password as UnicodePwd and PhoneNumber as Phone.
            case PropertiesSectionItemType.DirectoryObject:
                return typeof(DirectoryPropertiesSectionItemDnParamsDto);
            case PropertiesSectionItemType.PrimarySecondary:
                return typeof(DirectoryPropertiesSectionItemPrimarySecondaryParamsDto);
            case PropertiesSectionItemType.ManagedBy:
                return typeof(DirectoryPropertiesSectionItemManagedByParamsDto);
            case PropertiesSectionItemType.Multiline:
                return typeof(DirectoryPropertiesSectionItemMultilineParamsDto);
            case PropertiesSectionItemType.Password:
                return typeof(DirectoryPropertiesSectionItemUnicodePwdParamsDto);
            case PropertiesSectionItemType.Binary:
                return typeof(DirectoryPropertiesSectionItemBinaryParamsDto);
            case PropertiesSectionItemType.PhoneNumber:
                return typeof(DirectoryPropertiesSectionItemPhoneParamsDto);
            case PropertiesSectionItemType.DateTime:
                return typeof(DirectoryPropertiesSectionItemDateTimeParamsDto);
            default:
                return typeof(DirectoryPropertiesSectionItemUnknownParamsDto);
        }
    }
}
