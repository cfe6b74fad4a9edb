
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Represents parameters required to turn on the Exchange Mailbox Retention Hold feature.
    /// </summary>
    public class ExchangeMailboxRetentionHoldFeatureEnableParameters
    {
        /// <summary>
        /// Both dates are nullable; a null end date means no automatic disable time is set.
        /// </summary>
        private DateTime? startDate;
        /// <summary>
        /// No ordering between start and end date is checked here.
        /// </summary>
        private DateTime? endDate;

        /// <summary>
        /// Gets or sets the configuration date/time in Universal Coordinated Time (UTC) format.
        /// </summary>
        public DateTime? StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        /// <summary>
        /// Gets or sets the date/time when mailbox items are no longer held by retention hold.
        /// </summary>
        /// <remarks>
        /// When this field is configured, retention hold is automatically disabled at the configured time.
        /// </remarks>
        public DateTime? EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }
    }
}
