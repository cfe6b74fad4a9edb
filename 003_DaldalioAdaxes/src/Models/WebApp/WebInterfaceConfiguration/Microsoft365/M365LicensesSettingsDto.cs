/*
 * Microsoft 365 license display settings: an on switch, a filter mode with its list of licenses, a
 * service-change switch, a count switch and per-SKU overrides.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

public class M365LicensesSettingsDto
{
	public bool Enabled { get; set; }

	public M365LicenseDisplayMode VisibleLicensesFilter { get; set; }

	public string[] VisibleLicenses { get; set; }

	public bool ServicesModificationAllowed { get; set; }

	public bool DisplayLicenseCount { get; set; }

	public M365SkuSettingsDto[] CustomizedSkus { get; set; }
}
