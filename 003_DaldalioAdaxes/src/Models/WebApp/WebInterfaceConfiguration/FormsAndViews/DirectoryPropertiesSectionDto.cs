/*
 * View section of the Properties kind: an editable flag and the array of property items it lists.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionDto : DirectoryObjectViewSectionDtoBase
{
	public override SectionType Type => SectionType.Properties;

	public bool Editable { get; set; }

	public DirectoryPropertiesSectionItemDto[] Items { get; set; }
}
