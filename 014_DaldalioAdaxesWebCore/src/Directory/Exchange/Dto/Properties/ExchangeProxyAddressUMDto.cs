namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Unified Messaging (EUM) address: an extension within a dial plan's phone context.
    /// </summary>
    public class ExchangeProxyAddressUMDto : ExchangeProxyAddressDto
    {
        public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.Eum;

        public string Extension { get; set; }

        public string PhoneContext { get; set; }
    }
}
