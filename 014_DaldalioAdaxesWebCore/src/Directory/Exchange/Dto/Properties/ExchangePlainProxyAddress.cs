/*
 * Plain proxy address with a single address string; it equals another one when the addresses match
 * ordinally and the Primary flags match.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

public class ExchangePlainProxyAddress : ExchangeProxyAddress
{
    private string address;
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
        var emailAddress = obj as ExchangePlainProxyAddress;
        if (emailAddress == null)
        {
            return false;
        }
        if (!StringComparer.Ordinal.Equals(address, emailAddress.address))
        {
            return false;
        }

        return Primary == emailAddress.Primary;
    }

    /// <summary>
    /// AddressType is not used in Equals or in the hash, so it never tells two plain addresses
    /// apart; with a null address, the hash is just the seed XORed with the Primary bits.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = 776397253;
        hashCode ^= Primary ? 397 : 0;

        if (address != null)
        {
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(address);
        }

        return hashCode;
    }

    public string Address 
    {
        get => address;
        set => address = value;
    }

}
