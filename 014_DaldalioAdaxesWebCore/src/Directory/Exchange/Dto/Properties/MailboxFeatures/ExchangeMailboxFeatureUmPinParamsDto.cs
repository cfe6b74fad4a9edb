namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// The PIN to set when unified messaging is enabled or its PIN is reset.
    /// </summary>
    public class ExchangeMailboxFeatureUmPinParamsDto
    {
        public bool Reset { get; set; }

        public bool Autogenerate { get; set; }

        public string Pin { get; set; }

        public bool Expired { get; set; }
    }
}
