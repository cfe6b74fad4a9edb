/*
 * PhoneNumber parameters: the primary/secondary settings with an overridden Type, plus a prefix
 * string for the number's link.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemPhoneParamsDto : DirectoryPropertiesSectionItemPrimarySecondaryParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.PhoneNumber;

	public string LinkPrefix { get; set; }
}
