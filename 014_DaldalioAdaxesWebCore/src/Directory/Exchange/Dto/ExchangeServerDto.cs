using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Exchange server, named by the leaf of its DN, with the mailbox databases it holds.
    /// </summary>
    public class ExchangeServerDto : ExchangeConfigurationObjectDto
    {
        public ExchangeServerDto(Guid guid, string displayName)
            : base(guid, displayName)
        {
        }

        public MailboxDatabaseDto[] MailboxStorageDatabases { get; set; }
    }
}
