/*
 * Settings for one service inside a SKU: name, default state and visibility.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

public class M365ServiceSettingsDto
{
	public string ServiceName { get; set; }

	public bool DefaultState { get; set; }

	public bool Visible { get; set; }
}
