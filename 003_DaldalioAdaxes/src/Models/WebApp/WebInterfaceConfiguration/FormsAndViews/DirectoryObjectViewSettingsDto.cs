/*
 * Settings for one object view: an array of sections of any section subclass, plus a
 * navigation-links switch.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryObjectViewSettingsDto
{
	public bool NavigationLinksEnabled { get; set; }

	public DirectoryObjectViewSectionDtoBase[] Sections { get; set; }
}
