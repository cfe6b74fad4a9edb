/*
 * Abstract base of every property item parameter set. Each subclass returns a fixed Type value,
 * which is marked as the legacy discriminator for the attached LegacyPolymorphicJsonConverter.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

[JsonConverter(typeof(LegacyPolymorphicJsonConverter<DirectoryPropertiesSectionItemParamsDto, IStronglyTypedDirectoryPropertiesSectionItemParams>))]
public abstract class DirectoryPropertiesSectionItemParamsDto : IStronglyTypedDirectoryPropertiesSectionItemParams
{
	[LegacyTypeDiscriminator]
	public abstract PropertiesSectionItemType Type { get; }
}
