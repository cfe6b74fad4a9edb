/*
 * Address family of a static route: IPv4 or IPv6.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public enum StaticRouteType
    {
        IpV4,
        IpV6,
    }
}
