/*
 * Parameter set for a primary/secondary property item; the PhoneNumber parameters derive from it
 * and override its Type.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemPrimarySecondaryParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.PrimarySecondary;

	public bool DisplaySecondaryProperty { get; set; }
}
