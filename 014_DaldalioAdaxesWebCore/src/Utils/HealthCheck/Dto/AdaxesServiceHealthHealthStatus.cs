/*
 * Health states of the service; Available is 0, so a default value reads as Available, not
 * Unknown.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto
{
    public enum AdaxesServiceHealthHealthStatus
    {
        Available,
        Unavailable,
        Initializing,
        Replicating,
        WaitingAuth,
        NotConfigured,
        Paused,
        Unknown
    }
}
