/*
 * Access control mode: allow all (0), allow specific (1), deny specific (2).
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public enum AccessControlType // ADM_ACCESSCONTROLTYPE_ENUM
	{
		AllowAll = 0,
		AllowSpecific,
		DenySpecific,
	}
}
