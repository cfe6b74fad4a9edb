/*
 * View section of the AdditionalProperties kind, holding only the shared base section fields.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class AdditionalPropertiesSectionDto : DirectoryObjectViewSectionDtoBase
{
	public override SectionType Type => SectionType.AdditionalProperties;
}
