/*
 * Unified messaging proxy address with an extension, a phone context and an optional dial plan
 * metadata id, with AddressType fixed to Eum. Equality and hashing use the extension, the phone
 * context and the Primary flag, with ordinal string comparison. DialPlanMetadataId and IsValid are
 * ignored, so addresses that differ only in those count as equal.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

public class ExchangeUMProxyAddress : ExchangeProxyAddress
{
    public string Extension { get; set; }
    public string PhoneContext { get; set; }

    /// <summary>
    /// Serialized under the name $dialPlanMetadataId and omitted when null.
    /// </summary>
    [JsonProperty("$dialPlanMetadataId", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string DialPlanMetadataId { get; set; }

    public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.Eum;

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
        var emailAddress = obj as ExchangeUMProxyAddress;
        if (emailAddress == null)
        {
            return false;
        }
        if (!StringComparer.Ordinal.Equals(Extension, emailAddress.Extension))
        {
            return false;
        }
        if (!StringComparer.Ordinal.Equals(PhoneContext, emailAddress.PhoneContext))
        {
            return false;
        }

        return Primary == emailAddress.Primary;
    }

    public override int GetHashCode()
    {
        int hashCode = 1908919127;
        hashCode ^= Primary ? 397 : 0;
        // AddressType is constant for this class, so XORing it in changes every hash by the same
        // fixed bits and keeps the hash determined by Primary, Extension and PhoneContext.
        hashCode ^= AddressType.GetHashCode();

        if (Extension != null)
        {
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(Extension);
        }
        if (PhoneContext != null)
        {
            hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(PhoneContext);
        }
        return hashCode;
    }
}
