using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Alias or alias template and the storage database for a new mailbox.
    /// </summary>
    public class CreateMailboxParameters
    {
        public string Alias { get; set; }

        public string AliasTemplate { get; set; }

        public DirectoryObjectKey MailboxStorage { get; set; }
    }
}
