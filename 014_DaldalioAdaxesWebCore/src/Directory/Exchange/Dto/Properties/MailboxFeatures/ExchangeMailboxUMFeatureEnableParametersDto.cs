namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>Represents parameters required to turn on UM feature for Exchange mailbox.</summary>
    public class ExchangeMailboxUMFeatureEnableParametersDto
    {
        /// <summary>Gets or sets the UM mailbox policy.</summary>
        public ExchangeConfigObjectIdDto Policy { get; set; }

        /// <summary>Sets the PIN value.</summary>
        public string? Pin { get; set; }

        /// <summary>Gets or sets a value indicating whether the new PIN should be expired.</summary>
        public bool PinExpired { get; set; }

        /// <summary>Gets or sets the extension value.</summary>
        public string? Extension { get; set; }

        /// <summary>Gets or sets the SIP resource identifier value.</summary>
        public string? SipResourceId { get; set; }

        /// <summary>Gets or sets the E.164 value.</summary>
        public string? E164Address { get; set; }
    }
}
