/*
 * Managed domain states, numbered from Running at 0 to Caching at 5.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
	public enum ManagedDomainStatus // ADM_MANAGEDDOMAINSTATUS_ENUM
	{
		Running = 0,
		Unavailable,
		UnableToConnect,
		AuthenticationFailed,
		NoCredentials,
		Caching
	}
}
