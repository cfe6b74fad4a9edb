namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>Stores fields within the Exchange Mailbox UM reset PIN parameters.</summary>
    public class ExchangeUMResetPinParamsDto
    {
        /// <summary>Gets or sets the hidden PIN.</summary>
        public string Pin { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the new PIN should be expired.
        /// </summary>
        public bool PinExpired { get; set; }
    }
}
