using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Mailbox database with its owning server's display name and the number of mailboxes in it.
    /// </summary>
    public class MailboxDatabaseDto : ExchangeConfigurationObjectDto
    {
        public MailboxDatabaseDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public string DN { get; set; }

        public string ServerDisplayName { get; set; }

        public int MailboxCount { get; set; }
    }
}
