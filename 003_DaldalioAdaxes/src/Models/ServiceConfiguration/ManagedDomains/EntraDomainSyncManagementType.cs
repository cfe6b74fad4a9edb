/*
 * Entra domain sync scope; values start at 1, so 0 names no member.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
	public enum EntraDomainSyncManagementType
	{
		FromNoDomains = 1,
		FromAllDomains = 2,
		FromSpecificDomains = 3
	}
}
