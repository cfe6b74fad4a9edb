namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages
{
    /// <summary>
    /// A mailbox storage as the mailbox controls list it.
    /// </summary>
    internal interface IMailboxStorageInfo
    {
        string Id { get; }

        string Store { get; }

        string Server { get; }
    }
}
