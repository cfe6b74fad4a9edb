/*
 * Which web interfaces are available: all 0, allow specific 1, deny specific 2.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn
{
	public enum AvailableWebInterfacesMode // WI_AVAILABLEWIMODE_ENUM
	{
		All = 0,
		AllowSpecific,
		DenySpecific,
	}
}
