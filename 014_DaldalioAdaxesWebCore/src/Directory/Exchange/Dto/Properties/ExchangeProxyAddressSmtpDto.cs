/*
 * SMTP entry in a recipient's proxy address list; AddressType always reports Smtp, so readers can
 * switch on it.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// SMTP address.
    /// </summary>
    public class ExchangeProxyAddressSmtpDto : ExchangeProxyAddressDto
    {
        public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.Smtp;

        public string Address { get; set; }
    }
}
