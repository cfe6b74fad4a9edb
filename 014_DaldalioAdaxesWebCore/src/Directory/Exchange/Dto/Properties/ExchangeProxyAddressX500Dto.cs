/*
 * X.500 entry in a recipient's proxy address list; AddressType always reports X500, so readers can
 * switch on it.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// X.500 address.
    /// </summary>
    public class ExchangeProxyAddressX500Dto : ExchangeProxyAddressDto
    {
        public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.X500;

        public string Address { get; set; }
    }
}
