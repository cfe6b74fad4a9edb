/*
 * License display mode: All is 0, Specific is 1.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365
{
	public enum M365LicenseDisplayMode // WI_M365LICENSEDISPLAYMODE_ENUM
	{
		All = 0,
		Specific,
	}
}
