/*
 * Parameter set for a date-time property item, with a single flag for whether the time may be
 * changed.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemDateTimeParamsDto : DirectoryPropertiesSectionItemParamsDto
{
	public override PropertiesSectionItemType Type => PropertiesSectionItemType.DateTime;

	public bool AllowChangeTime { get; set; }
}
