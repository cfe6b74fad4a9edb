/*
 * Dialog hosting a MailboxDbsControl; OK or a double-clicked item closes it, but closing with OK
 * is blocked while that control reports invalid input.
 */
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Dialogs
{
	internal sealed partial class SelectMailboxStorageForm : Form
	{
		public SelectMailboxStorageForm()
		{
			this.InitializeComponent();

			this.PerformLayout();
		}

		internal SelectMailboxStorageForm(ControlData data)
			: this()
		{
			this.mailboxDbs.InitializeComponent(data);

			// A double-clicked item acts like OK, so it goes through the same validation in
			// FormClosing.
			this.mailboxDbs.ItemDoubleClicked += (sender, args) => this.okButton.PerformClick();
		}

		private void SelectMailboxStorageForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK) return;
			if (this.IsValid()) return;

			e.Cancel = true;
		}

		private bool IsValid()
		{
			if (!this.mailboxDbs.IsValid())
				return false;

			return true;
		}
	}
}
