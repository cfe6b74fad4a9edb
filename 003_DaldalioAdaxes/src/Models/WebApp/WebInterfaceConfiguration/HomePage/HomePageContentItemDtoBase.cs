/*
 * Abstract base for home page content items, with a shared id, title, enabled flag and column
 * customization. Each subclass fixes its Type, which is marked as the legacy discriminator for the
 * attached LegacyPolymorphicJsonConverter.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

[JsonConverter(typeof(LegacyPolymorphicJsonConverter<HomePageContentItemDtoBase, IStronglyTypedHomePageContentItem>))]
public abstract class HomePageContentItemDtoBase : IStronglyTypedHomePageContentItem
{
	[LegacyTypeDiscriminator]
	public abstract HomePageContentType Type { get; }

	public string Id { get; set; }

	public string Title { get; set; }

	public bool Enabled { get; set; }

	public ColumnsCustomizationDto ColumnsCustomization { get; set; }
}
