/*
 * Pairs a property item's name with its parameter set, which may be any subclass of the
 * polymorphic parameters base.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryPropertiesSectionItemDto
{
	public string Name { get; set; }

	public DirectoryPropertiesSectionItemParamsDto Parameters { get; set; }
}
