using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls
{
    /// <summary>
    /// A <see cref="BaseActionLineEditor"/> with a second button that inserts a value reference
    /// into the text box.
    /// </summary>
    internal abstract class BaseValrefActionLineEditor : BaseActionLineEditor
    {
        protected BaseValrefActionLineEditor()
        {
            this.ValrefButton = new Button { Dock = DockStyle.Right, Width = 27, Text = "%", Name = "ValrefButton" };

            this.SuspendLayout();
            this.Controls.Add(this.ValrefButton);
            this.ValrefButton.BringToFront();
            this.ValueTextbox.BringToFront();
            this.ResumeLayout(false);
        }

        /// <summary>The button that inserts a value reference.</summary>
        protected Button ValrefButton { get; private set; }
    }
}
