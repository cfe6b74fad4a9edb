using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// What kind of Exchange recipient an object is and where it lives. An object that is no
    /// recipient gets an instance with every member at its default.
    /// </summary>
    public class ExchangeRecipientInfoDto
    {
        public ExchangeRecipientType RecipientType { get; set; }

        public ExchangeMailboxType MailboxType { get; set; }

        public ExchangeRecipientLocation RecipientLocation { get; set; }

        public ExchangeVersion ExchangeVersion { get; set; }

        public ExchangeRecipientSyncSourceOptions SyncSourceInfo { get; set; }
    }
}
