/*
 * Reports, through a single flag, whether the service is configured.
 */
namespace Daldalio.Adaxes.Adsi
{
    public interface IAdmServiceConfigured
    {
        bool Configured { get; }
    }
}
