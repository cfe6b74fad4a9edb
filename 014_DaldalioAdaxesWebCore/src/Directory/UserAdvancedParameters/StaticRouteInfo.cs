/*
 * Mutable description of one static route: its type, metric and gateway, plus IPv4 destination and
 * mask strings and an IPv6 address with an integer prefix.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class StaticRouteInfo
{
    public StaticRouteType Type { get; set; }

    public int Metric { get; set; }

    public string Gateway { get; set; }

    public string IpV4Destination { get; set; }

    public string IpV4Mask { get; set; }

    public string IpV6Address { get; set; }

    public int IpV6Prefix { get; set; }
}
