using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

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

        /// <summary>
        /// Sets up the dialog that picks the property a value reference names, as the value
        /// reference text boxes set it up.
        /// </summary>
        protected static void Configure(AddPropertyDialog dialog)
        {
            dialog.Text = Strings.InsertValueReferenceDialogCaption;
            dialog.Title = Strings.InsertValueReferenceDialogTitle;
            dialog.Icon = ResourceRetriever.GetIconResource("InsertPropRefButton.ico");
            dialog.ShowBinary = false;
            dialog.ShowAliases = true;
            dialog.ShowVirtualProperties = true;
        }
    }
}
