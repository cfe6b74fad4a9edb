/*
 * When SSL is used for on-premise domains: sensitive operations only (0) or always (1).
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
	public enum OnPremiseDomainSslUsage
	{
		ForSensitiveOperationsOnly = 0,
		Always = 1
	}
}
