/*
 * Parameter set for a multiline property item, holding one switch for whether the multiline editor
 * is used.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemMultilineParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.Multiline;

	public bool UseMultilineEditor { get; set; }
}
