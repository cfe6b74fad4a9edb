using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Start and end of the scheduled automatic replies; null where none is set.
    /// </summary>
    public class ExchangeAutoReplySchedulePeriodDto
    {
        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }
    }
}
