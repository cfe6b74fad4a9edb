namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Alias and email address, each given as a value or a template, for mail enabling a recipient.
    /// </summary>
    public class ExchangeMailEnableRequestParameters
    {
        public string Alias { get; set; }

        public string AliasTemplate { get; set; }

        public string MailAddress { get; set; }

        public string MailAddressTemplate { get; set; }

        public string MailAddressType { get; set; }
    }
}
