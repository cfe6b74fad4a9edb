using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls
{
    /// <summary>
    /// A line editor made of a text box that shows the value and a button beside it that opens the
    /// editor's dialog.
    /// </summary>
    internal abstract class BaseActionLineEditor : AbstractLineEditor
    {
        protected BaseActionLineEditor()
        {
            this.ValueTextbox = new TextBox { Dock = DockStyle.Fill, Name = "ValueTextbox" };
            this.ActionButton = new Button { Dock = DockStyle.Right, Width = 27, Text = "...", Name = "ActionButton" };

            this.SuspendLayout();
            this.Controls.Add(this.ValueTextbox);
            this.Controls.Add(this.ActionButton);
            this.Height = this.ValueTextbox.PreferredHeight;
            this.ResumeLayout(false);
        }

        /// <summary>The text box that shows the value.</summary>
        protected TextBox ValueTextbox { get; private set; }

        /// <summary>The button that opens the editor's dialog.</summary>
        protected Button ActionButton { get; private set; }
    }
}
