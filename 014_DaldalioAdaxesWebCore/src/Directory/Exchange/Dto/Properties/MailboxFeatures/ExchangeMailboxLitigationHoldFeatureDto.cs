namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Stores Exchange Mailbox Litigation Hold feature parameters.
    /// </summary>
    public class ExchangeMailboxLitigationHoldFeatureDto : ExchangeMailboxFeatureDto
    {
        /// <summary>
        /// Gets or sets the configuration date/time in Universal Coordinated Time (UTC) format.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the name of the administrator who configured the mailbox for in-place hold.
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Gets or sets the comment stored in the mailbox for in-place hold.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the free-form text stored with the Web page URL.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the duration of the hold.
        /// </summary>
        public int? DurationDays { get; set; }

        /// <summary>
        /// Gets the Exchange Mailbox Litigation Hold feature enable parameters.
        /// </summary>
        public ExchangeMailboxLitigationHoldFeatureEnableParameters EnableParameters { get; set; }
    }
}
