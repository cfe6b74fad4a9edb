using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>Stores Exchange Mailbox Retention Hold feature parameters.</summary>
    public class ExchangeMailboxRetentionHoldFeatureDto : ExchangeMailboxFeatureDto
    {
        /// <summary>Gets or sets the configuration date/time in Universal Coordinated Time (UTC) format.</summary>
        public NullableValueDto<DateTime?> StartDate { get; set; }

        /// <summary>
        /// Gets or sets the date/time when mailbox items are no longer held by retention hold.
        /// </summary>
        public NullableValueDto<DateTime?> EndDate { get; set; }

        /// <summary>
        /// Gets the Exchange Mailbox Retention Hold feature enable parameters.
        /// </summary>
        public ExchangeMailboxRetentionHoldFeatureEnableParameters EnableParameters { get; set; }
    }
}
