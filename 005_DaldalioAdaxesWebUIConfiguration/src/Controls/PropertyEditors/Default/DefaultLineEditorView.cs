/*
 * Edits a property as free text in one text box. The value passes through unchanged both ways, no
 * error is ever reported and the text box takes the focus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Default
{
    /// <summary>
    /// The editor of a property that has no editor of its own: the value is typed as text.
    /// </summary>
    internal class DefaultLineEditorView : AbstractLineEditor
    {
        private readonly TextBox valueTextbox;

        public DefaultLineEditorView()
        {
            this.valueTextbox = new TextBox { Dock = DockStyle.Fill, Name = "valueTextbox" };
            this.Controls.Add(this.valueTextbox);
            // The control is made as tall as one line of the text box.
            this.Height = this.valueTextbox.PreferredHeight;
        }

        internal override void SetData(string configType, string objectType, string propertyName, string data)
        {
            // WinForms stores a null Text as an empty string, so null data comes back as "" from
            // GetDataFromControls.
            this.valueTextbox.Text = data;
        }

        internal override string GetDataFromControls()
        {
            return this.valueTextbox.Text;
        }

        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            // With no errors, a host that checks this editor always finds it valid.
            return Enumerable.Empty<IErrorInfo>();
        }

        internal override void ShowError(IErrorInfo error)
        {
        }

        internal override Control GetControlToFocus()
        {
            return this.valueTextbox;
        }
    }
}
