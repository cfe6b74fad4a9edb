namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Automatic replies of a mailbox: the on/off switch, the internal and external messages and
    /// the schedule. A null part is left unchanged when the value is written back.
    /// </summary>
    public class ExchangeAutoReplyValueDto
    {
        public bool? Enabled { get; set; }

        public ExchangeAutoReplyInternalMessageDto Internal { get; set; }

        public ExchangeAutoReplyExternalMessageDto External { get; set; }

        public ExchangeAutoReplyScheduleSettingsDto Schedule { get; set; }
    }
}
