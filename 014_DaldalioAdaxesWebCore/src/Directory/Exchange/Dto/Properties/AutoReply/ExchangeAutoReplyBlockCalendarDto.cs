namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Blocks the calendar for the scheduled period with an event of the given title.
    /// </summary>
    public class ExchangeAutoReplyBlockCalendarDto
    {
        public bool Enabled { get; set; }

        public string EventTitle { get; set; }
    }
}
