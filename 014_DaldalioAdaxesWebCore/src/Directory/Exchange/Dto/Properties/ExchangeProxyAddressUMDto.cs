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

        /// <summary>
        /// The key in ExchangePropertiesDto.Metadata of the dial plan whose phone context matches.
        /// </summary>
        public string DialPlanMetadataId { get; set; }
    }
}
