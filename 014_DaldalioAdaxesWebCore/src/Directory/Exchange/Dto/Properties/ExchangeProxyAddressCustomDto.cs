namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Address of any other type, kept as its prefix and address.
    /// </summary>
    public class ExchangeProxyAddressCustomDto : ExchangeProxyAddressDto
    {
        public override ExchangeEmailAddressType AddressType => ExchangeEmailAddressType.Custom;

        public string Prefix { get; set; }

        public string Address { get; set; }
    }
}
