/*
 * Switches for which Microsoft 365 properties are enabled, plus the nested license settings
 * object.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

public class M365PropertiesSettingsDto
{
	public bool TenantEnabled { get; set; }

	public bool LocationEnabled { get; set; }

	public bool SignInStatusEnabled { get; set; }

	public M365LicensesSettingsDto Licenses { get; set; }

	public bool LastDirSyncTimeEnabled { get; set; }

	public bool CreateAccountEnabled { get; set; }
}
