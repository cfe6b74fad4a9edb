/*
 * Mutable holder for static addresses: an IPv4 address, an IPv6 prefix and an IPv6 interface ID,
 * each paired with its own enabled flag.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class StaticIpAddressOptions
{
    public bool IpV4AddressEnabled { get; set; }

    public string IpV4Address { get; set; }

    public bool IpV6PrefixEnabled { get; set; }

    public string IpV6Prefix { get; set; }

    public bool IpV6InterfaceIdEnabled { get; set; }

    public string IpV6InterfaceId { get; set; }
}
