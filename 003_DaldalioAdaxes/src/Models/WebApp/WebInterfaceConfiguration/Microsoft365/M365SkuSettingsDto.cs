/*
 * Identifies a SKU by part number and lists its service settings.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

public class M365SkuSettingsDto
{
	public string SkuPartNumber { get; set; }

	public M365ServiceSettingsDto[] Services { get; set; }
}
