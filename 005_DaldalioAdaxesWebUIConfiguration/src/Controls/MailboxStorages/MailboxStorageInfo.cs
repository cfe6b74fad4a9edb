/*
 * Plain implementation of IMailboxStorageInfo holding a storage's id, store and server strings.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages
{
    internal class MailboxStorageInfo : IMailboxStorageInfo
    {
        public string Id { get; set; }
        public string Store { get; set; }
        public string Server { get; set; }
    }
}
