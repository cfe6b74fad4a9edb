/*
 * Base proxy address with primary and validity flags and a settable address type, which subclasses
 * may override with a fixed value.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

public class ExchangeProxyAddress
{
    private bool primary;
    private bool isValid;
    private ExchangeEmailAddressType addressType;

    public bool Primary 
    {
        get => primary;
        set => primary = value;
    }

    public bool IsValid 
    { 
        get => isValid; 
        set => isValid = value; 
    }     

    public virtual ExchangeEmailAddressType AddressType
    {
        get => addressType;
        set => addressType = value;
    }

}
