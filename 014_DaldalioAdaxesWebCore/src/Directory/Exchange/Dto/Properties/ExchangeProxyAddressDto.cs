namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// One proxy (e-mail) address of a recipient. Each address type has its own class, and
    /// AddressType tells them apart.
    /// </summary>
    public abstract class ExchangeProxyAddressDto
    {
        public abstract ExchangeEmailAddressType AddressType { get; }

        public bool Primary { get; set; }

        public bool IsValid { get; set; }
    }
}
