/*
 * Parameter set for a binary property item, recording which content type its editor uses.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemBinaryParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.Binary;

	public BinaryEditorContentType ContentType { get; set; }
}
