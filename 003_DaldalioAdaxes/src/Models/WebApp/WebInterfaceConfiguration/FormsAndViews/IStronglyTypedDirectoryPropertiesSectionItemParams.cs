using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

/// <summary>
/// The polymorphic contract of <see cref="DirectoryPropertiesSectionItemParamsDto"/>: each derived type with its <see cref="PropertiesSectionItemType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemAccountOptionsParamsDto), (int)PropertiesSectionItemType.AccountOptions)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemBinaryParamsDto), (int)PropertiesSectionItemType.Binary)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemBoolParamsDto), (int)PropertiesSectionItemType.Boolean)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemDateTimeParamsDto), (int)PropertiesSectionItemType.DateTime)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemDnParamsDto), (int)PropertiesSectionItemType.DirectoryObject)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemManagedByParamsDto), (int)PropertiesSectionItemType.ManagedBy)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemMultilineParamsDto), (int)PropertiesSectionItemType.Multiline)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemPhoneParamsDto), (int)PropertiesSectionItemType.PhoneNumber)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemPrimarySecondaryParamsDto), (int)PropertiesSectionItemType.PrimarySecondary)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemUnicodePwdParamsDto), (int)PropertiesSectionItemType.Password)]
[JsonDerivedType(typeof(DirectoryPropertiesSectionItemUnknownParamsDto), (int)PropertiesSectionItemType.Unknown)]
[JsonUnknownDerivedType(typeof(DirectoryPropertiesSectionItemUnknownParamsDto))]
public interface IStronglyTypedDirectoryPropertiesSectionItemParams
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	PropertiesSectionItemType Type { get; }
}
