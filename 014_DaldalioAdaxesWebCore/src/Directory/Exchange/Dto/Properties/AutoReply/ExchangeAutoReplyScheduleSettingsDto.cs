namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Scheduled automatic replies: the time period and what happens to the calendar meanwhile.
    /// </summary>
    public class ExchangeAutoReplyScheduleSettingsDto
    {
        public bool Enabled { get; set; }

        public ExchangeAutoReplySchedulePeriodDto Period { get; set; }

        public ExchangeAutoReplyBlockCalendarDto BlockCalendar { get; set; }

        public bool DeclineInvitations { get; set; }

        public ExchangeAutoReplyCancelMeetingsSettingsDto CancelMeeting { get; set; }
    }
}
