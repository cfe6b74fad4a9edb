/*
 * Modal dialog hosting a ProgressPane that runs the migration described by a MigrateContext. The
 * pane starts once the dialog is shown. Closing rules turn the pane's final state into OK for a
 * completed run and Cancel otherwise.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    [DebuggerDisplay("ProgressDialog")]
    internal partial class ProgressDialog : Form
    {
        MigrateContext context;

        public ProgressDialog()
        {
            InitializeComponent();

            AcceptButton = view.CloseButton;
            CancelButton = view.CancelButton;            
        }

        /// <summary>
        /// The designer caption is kept on first use so that repeated calls do not append the host
        /// twice.
        /// </summary>
        private string initialDialogCaption;

        public DialogResult ShowDialog(Form owner, MigrateContext contextInit)
        {
            this.context = contextInit;

            if (string.IsNullOrEmpty(initialDialogCaption))
            {
                initialDialogCaption = Text;
            }

            var hostName = contextInit.AdaxesServiceHost;
            if (!string.IsNullOrEmpty(hostName))
            {
                var newCaption = String.Format(CultureInfo.CurrentCulture, "{0} - {1}", initialDialogCaption, hostName);
                this.Text = newCaption;
            }

            return ShowDialog(owner);
        }

        private void ProgressReportForm_Shown(object sender, EventArgs e)
        {
            // The pane starts working only once the dialog is visible.
            this.view.Initialize(this.context);
        }

        /// <summary>
        /// Results other than OK or Cancel never close the form. Cancel during a run asks the pane
        /// to cancel and keeps the form open. Once the pane can close, the result is rewritten from
        /// its state: for example, a cancelled run that has stopped closes with Cancel.
        /// </summary>
        private void ProgressReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if ((this.DialogResult != DialogResult.Cancel) && (this.DialogResult != DialogResult.OK))
            {
                e.Cancel = true;
            }

            if (DialogResult.Cancel == this.DialogResult && !this.view.CanClose())
            {
                view.StartCancelling();
                e.Cancel = true;
                return;
            }

            if (this.view.CanClose())
            {
                if (ProcessState.Completed == this.view.State)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                }

                e.Cancel = false;
                return;
            }

            e.Cancel = true;
        }
    }
}
