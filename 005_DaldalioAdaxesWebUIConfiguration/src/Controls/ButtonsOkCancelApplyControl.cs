using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    /// <summary>
    /// The OK, Cancel and Apply buttons of a settings dialog, right-aligned in one row. They are
    /// named okButton, cancelButton and applyButton, the names under which
    /// <see cref="Forms.ConfigurationSettingsBaseForm"/> finds and wires them; OK sets the dialog
    /// result to OK and Cancel to Cancel.
    /// </summary>
    internal class ButtonsOkCancelApplyControl : UserControl
    {
        private const int Gap = 6;

        private readonly Button okButton;
        private readonly Button cancelButton;
        private readonly Button applyButton;

        public ButtonsOkCancelApplyControl()
        {
            this.okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
            this.cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.applyButton = new Button { Name = "applyButton", Text = "Apply", Enabled = false };

            this.SuspendLayout();
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.applyButton);
            this.Size = new Size(3 * this.okButton.Width + 2 * Gap, this.okButton.Height);
            this.ResumeLayout(false);
            this.LayOut();
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            this.LayOut();
        }

        private void LayOut()
        {
            if (this.applyButton == null)
            {
                return;
            }
            var x = this.ClientSize.Width;
            foreach (var button in new[] { this.applyButton, this.cancelButton, this.okButton })
            {
                x -= button.Width;
                button.Location = new Point(x, 0);
                button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                x -= Gap;
            }
        }
    }
}
