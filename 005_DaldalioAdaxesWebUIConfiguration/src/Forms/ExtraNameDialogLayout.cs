/*
 * Lays out a fixed-size dialog on the given form with a caption label, a name text box, OK and
 * Cancel, and returns the text box so the caller can read the entered name. The caption also
 * becomes the window title. OK has no DialogResult and only runs the caller's handler, so closing
 * on OK is up to that handler; Cancel closes with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    /// <summary>
    /// The layout the dialogs that take one extra name share: a caption, the name box, OK and
    /// Cancel.
    /// </summary>
    internal static class ExtraNameDialogLayout
    {
        internal static TextBox Build(Form form, string caption, EventHandler okClick)
        {
            var label = new Label { Text = caption, AutoSize = true, Location = new Point(12, 12) };
            var textBox = new TextBox { Location = new Point(12, 32), Width = 300, Name = "nameTextBox" };
            // With the default width of 75, OK spans 156–231 and Cancel 237–312, which leaves 12
            // pixels to the 324-wide client edge.
            var okButton = new Button { Text = "OK", Name = "okButton", Location = new Point(156, 64) };
            var cancelButton = new Button { Text = "Cancel", Name = "cancelButton", DialogResult = DialogResult.Cancel, Location = new Point(237, 64) };
            okButton.Click += okClick;

            form.SuspendLayout();
            form.ClientSize = new Size(324, 99);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = caption;
            form.AcceptButton = okButton;
            form.CancelButton = cancelButton;
            form.Controls.Add(label);
            form.Controls.Add(textBox);
            form.Controls.Add(okButton);
            form.Controls.Add(cancelButton);
            form.ResumeLayout(false);
            form.PerformLayout();
            return textBox;
        }
    }
}
