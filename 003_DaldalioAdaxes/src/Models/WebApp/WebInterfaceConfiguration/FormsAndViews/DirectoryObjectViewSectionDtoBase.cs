/*
 * Abstract base for object view sections with shared id, hidden flag, title and description. Its
 * Type property is marked as the legacy type discriminator for the LegacyPolymorphicJsonConverter
 * attached to the class.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

[JsonConverter(typeof(LegacyPolymorphicJsonConverter<DirectoryObjectViewSectionDtoBase, IStronglyTypedDirectoryObjectViewSection>))]
public abstract class DirectoryObjectViewSectionDtoBase : IStronglyTypedDirectoryObjectViewSection
{
	[LegacyTypeDiscriminator]
	public abstract SectionType Type { get; }

	public string Id { get; set; }

	public bool HiddenByDefault { get; set; }

	public string Title { get; set; }

	public string Description { get; set; }
}
