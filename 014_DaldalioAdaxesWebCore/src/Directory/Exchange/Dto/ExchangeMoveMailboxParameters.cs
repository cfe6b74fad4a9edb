using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    /// <summary>
    /// Target databases and item limits of a mailbox move request.
    /// </summary>
    public class ExchangeMoveMailboxParameters
    {
        public DirectoryObjectKey PrimaryDB { get; set; }

        public DirectoryObjectKey ArchiveDB { get; set; }

        public int BadItemLimit { get; set; }

        public int LargeItemLimit { get; set; }
    }
}
