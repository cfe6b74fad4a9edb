/*
 * Holds a BasePanelEditor above OK and Cancel buttons, with layout in two steps. The constructor
 * only builds the controls. Host must then run before the dialog is shown: it stores the editor,
 * sizes the dialog from the editor's own size and places the buttons. OnShown asks the same editor
 * which control to focus, and OkButtonClick asks it for errors before closing. Without Host, OK
 * closes with no check and focus is left as it is.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls
{
    /// <summary>
    /// The dialog in which a line editor shows its panel editor: the panel above OK and Cancel.
    /// OK closes the dialog only when the panel reports no error; else the panel shows the first
    /// error and the dialog stays open.
    /// </summary>
    internal class HostControlDialog : Form
    {
        /// <summary>
        /// Margin in pixels between the panel, the buttons and the dialog's edges, used both here
        /// and in Host's layout.
        /// </summary>
        private const int Gap = 8;

        private readonly Panel hostPanel;
        private readonly Button okButton;
        private readonly Button cancelButton;
        /// <summary>
        /// Stays null until Host runs; OnShown and OkButtonClick both check for that.
        /// </summary>
        private BasePanelEditor editor;

        public HostControlDialog()
        {
            this.hostPanel = new Panel();
            this.okButton = new Button();
            this.cancelButton = new Button();

            this.SuspendLayout();

            this.hostPanel.Location = new Point(Gap, Gap);
            this.hostPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            // OK has no DialogResult of its own, so neither a click nor Enter (AcceptButton)
            // closes the dialog by itself; only OkButtonClick does, after the check.
            this.okButton.Text = "OK";
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Click += this.OkButtonClick;

            this.cancelButton.Text = "Cancel";
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Cancel closes at once and never asks the panel for errors.
            this.cancelButton.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.hostPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Puts the panel editor into the dialog and sizes the dialog to it.
        /// </summary>
        public void Host(BasePanelEditor panelEditor)
        {
            if (panelEditor == null)
            {
                throw new ArgumentNullException("panelEditor");
            }

            this.editor = panelEditor;

            this.SuspendLayout();
            // Clearing first lets a second Host call replace the earlier editor instead of
            // stacking both.
            this.hostPanel.Controls.Clear();
            // The panel takes the editor's designed size before the editor is docked to fill it,
            // so the editor's size decides the dialog's size.
            this.hostPanel.Size = panelEditor.Size;
            panelEditor.Dock = DockStyle.Fill;
            this.hostPanel.Controls.Add(panelEditor);

            int buttonsTop = this.hostPanel.Bottom + Gap;
            // Width is the larger of the panel's right edge and room for both buttons, plus the
            // margin. With a 300-wide panel at x 8 and 75 by 23 buttons: max(308, 158) + 8 = 316
            // wide; with a 200-high panel, buttons sit at 216 and the height is 216 + 23 + 8 =
            // 247.
            this.ClientSize = new Size(
                Math.Max(this.hostPanel.Right, 2 * this.okButton.Width + Gap) + Gap,
                buttonsTop + this.okButton.Height + Gap);
            // Cancel is aligned to the right margin and OK goes one gap to its left.
            this.cancelButton.Location = new Point(this.ClientSize.Width - Gap - this.cancelButton.Width, buttonsTop);
            this.okButton.Location = new Point(this.cancelButton.Left - Gap - this.okButton.Width, buttonsTop);
            this.ResumeLayout(true);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A null answer, which BasePanelEditor gives by default, leaves focus where the form
            // put it.
            Control focused = this.editor != null ? this.editor.GetControlToFocus() : null;
            if (focused != null)
            {
                focused.Focus();
            }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (this.editor != null)
            {
                // Only the first error is shown; returning here keeps the dialog open.
                var error = this.editor.GetErrors().FirstOrDefault();
                if (error != null)
                {
                    this.editor.ShowError(error);
                    return;
                }
            }

            // Setting DialogResult on a modal form closes it.
            this.DialogResult = DialogResult.OK;
        }
    }
}
