/*
 * Retention hold window carried in a mailbox feature's Params. Either bound may be left null.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    public class ExchangeMailboxFeatureRetentionHoldParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
