/*
 * Select-object text box whose picker dialog hosts a newly created mailbox database list box.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class MailboxStorageDatabaseTextBox : SelectObjectTextBox
    {
        public MailboxStorageDatabaseTextBox()
            : base(typeof(MailboxStorageDatabaseListBox))
        {
        }
    }
}
