namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Mailbox storage limits in kilobytes; a null limit means none.
    /// </summary>
    public class ExchangeStorageQuotasDto
    {
        public bool? UseDatabaseDefaults { get; set; }

        public long? IssueWarning { get; set; }

        public long? ProhibitSend { get; set; }

        public long? ProhibitSendReceive { get; set; }
    }
}
