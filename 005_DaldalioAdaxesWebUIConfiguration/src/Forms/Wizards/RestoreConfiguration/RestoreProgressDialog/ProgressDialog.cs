/*
 * A modal dialog that hosts a ProgressPane for a restore. The ShowDialog overload stores the
 * restore context, and the Shown event passes it to the pane, so the pane starts only once the
 * dialog is on screen. FormClosing decides each close attempt: Cancel while the pane cannot close
 * asks it to start cancelling and keeps the dialog open. Once the pane can close, the dialog's
 * result is rewritten from the pane's final state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    /// <summary>
    /// Shows the progress of a restore (<see cref="ProgressPane"/>), after the migration wizard's
    /// progress dialog: the pane starts once the dialog is on screen, Cancel while it runs only
    /// requests cancelling, and the dialog closes with OK only when the restore completed.
    /// </summary>
    internal class ProgressDialog : Form
    {
        private readonly ProgressPane view;
        /// <summary>
        /// Set by the ShowDialog overload just before showing; the inherited ShowDialog would leave
        /// it unset when Shown passes it to the pane.
        /// </summary>
        private RestoreContext context;

        public ProgressDialog()
        {
            this.view = new ProgressPane
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AutoScroll = true,
                Location = new Point(27, 3),
                Name = "view",
                Size = new Size(530, 370),
            };

            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoValidate = AutoValidate.Disable;
            this.ClientSize = new Size(584, 382);
            this.Controls.Add(this.view);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(600, 420);
            this.Name = "ProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.RestoreWebInterfaceWizardCaption;
            this.FormClosing += this.ProgressDialog_FormClosing;
            // Shown fires once, after the first display, so the pane is initialised only once per
            // showing.
            this.Shown += (sender, e) => this.view.Initialize(this.context);
            this.ResumeLayout(false);

            // Enter triggers the pane's close button and Escape its cancel button.
            this.AcceptButton = this.view.CloseButton;
            this.CancelButton = this.view.CancelButton;
        }

        public DialogResult ShowDialog(IWin32Window owner, RestoreContext contextInit)
        {
            this.context = contextInit;
            return this.ShowDialog(owner);
        }

        private void ProgressDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any result other than Cancel or OK keeps the dialog open unless the pane can close,
            // checked below.
            if ((this.DialogResult != DialogResult.Cancel) && (this.DialogResult != DialogResult.OK))
            {
                e.Cancel = true;
            }

            if (DialogResult.Cancel == this.DialogResult && !this.view.CanClose())
            {
                this.view.StartCancelling();
                e.Cancel = true;
                return;
            }

            if (this.view.CanClose())
            {
                // The pane's state decides the result, not the button pressed: a Cancel after the
                // restore completed still returns OK, and a close after an incomplete run returns
                // Cancel.
                this.DialogResult = ProcessState.Completed == this.view.State ? DialogResult.OK : DialogResult.Cancel;
                e.Cancel = false;
                return;
            }

            // The pane is still running and cancelling was not requested, so the dialog stays
            // open.
            e.Cancel = true;
        }
    }
}
