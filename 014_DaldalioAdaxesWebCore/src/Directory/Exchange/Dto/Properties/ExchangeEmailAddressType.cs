namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Types of email addresses of a recipient.
    /// </summary>
    public enum ExchangeEmailAddressType
    {
        Smtp,
        Eum,
        Custom,

        Sip,
        X500,
        X400
    }
}
