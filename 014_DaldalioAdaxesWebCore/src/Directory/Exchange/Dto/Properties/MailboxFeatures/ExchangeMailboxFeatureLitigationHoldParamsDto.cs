/*
 * Litigation hold settings carried in a mailbox feature's Params: when and by whom the hold
 * started, a note, a URL and a duration.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    public class ExchangeMailboxFeatureLitigationHoldParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public DateTime? StartDate { get; set; }

        public string StartedBy { get; set; }

        public string Note { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Whole days, nullable like StartDate.
        /// </summary>
        public int? DurationDays { get; set; }
    }
}
