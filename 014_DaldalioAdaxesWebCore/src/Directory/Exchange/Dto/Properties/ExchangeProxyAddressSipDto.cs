/*
 * SIP entry in a recipient's proxy address list; AddressType always reports Sip, so readers can
 * switch on it.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// SIP address.
    /// </summary>
    public class ExchangeProxyAddressSipDto : ExchangeProxyAddressDto
    {
        public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.Sip;

        public string Address { get; set; }
    }
}
