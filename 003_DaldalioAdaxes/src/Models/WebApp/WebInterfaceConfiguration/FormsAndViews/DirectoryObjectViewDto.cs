/*
 * Bundles three separate view setting sets for one object view, named Default, Azure and OnPrem.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

public class DirectoryObjectViewDto
{
	public DirectoryObjectViewSettingsDto Default { get; set; }

	public DirectoryObjectViewSettingsDto Azure { get; set; }

	public DirectoryObjectViewSettingsDto OnPrem { get; set; }
}
