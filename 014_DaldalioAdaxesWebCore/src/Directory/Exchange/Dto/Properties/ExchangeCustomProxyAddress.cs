/*
 * Proxy address of the custom kind, holding an address and a prefix, with AddressType fixed to
 * Custom. Equality compares the address and the prefix ordinally, so case matters, and also
 * compares the Primary flag; IsValid plays no part in equality or hashing.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

public class ExchangeCustomProxyAddress : ExchangeProxyAddress
{
    private string address;
    private string prefix;
    /// <summary>
    /// Overrides only the getter, so a value assigned through the inherited setter is stored in the
    /// base class but never read back here.
    /// </summary>
    public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.Custom;

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        var emailAddress = obj as ExchangeCustomProxyAddress;
        if (emailAddress == null)
        {
            return false;
        }
        if (!StringComparer.Ordinal.Equals(address, emailAddress.address))
        {
            return false;
        }
        if (!StringComparer.Ordinal.Equals(prefix, emailAddress.prefix))
        {
            return false;
        }

        return Primary == emailAddress.Primary;
    }

    public override int GetHashCode()
    {
        int hashCode = -1240284580;
        hashCode ^= Primary ? 397 : 0;
        hashCode ^= AddressType.GetHashCode();

        // Null parts are skipped, so a null address or prefix adds nothing to the hash.
        if (address != null)
        {
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(address);
        }
        if (prefix != null)
        {
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(prefix);
        }
        return hashCode;
    }

    public string Address 
    {
        get => address;
        set => address = value;
    }

    public string Prefix 
    {
        get => prefix;
        set => prefix = value;
    }

}
