/*
 * Edits a Boolean property's text in an editable combo box. SetData turns any text that
 * bool.TryParse accepts into the upper-case form and leaves any other text untouched, so a typed
 * value reference survives. GetDataFromControls returns the combo's text as it stands. No error is
 * ever reported, so any text is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Bool
{
    /// <summary>
    /// The editor of a Boolean property: the value is picked from TRUE and FALSE, the texts the
    /// directory stores, or typed (a value reference).
    /// </summary>
    internal class BoolLineEditor : AbstractLineEditor
    {
        private readonly ComboBox valueCombo;

        public BoolLineEditor()
        {
            // DropDown style lets text outside the two items be typed.
            this.valueCombo = new ComboBox { Dock = DockStyle.Fill, Name = "valueCombo", DropDownStyle = ComboBoxStyle.DropDown };
            this.valueCombo.Items.AddRange(new object[] { "TRUE", "FALSE" });
            this.Controls.Add(this.valueCombo);
            this.Height = this.valueCombo.PreferredHeight;
        }

        internal override void SetData(string configType, string objectType, string propertyName, string data)
        {
            bool value;
            // "True" or "false" become "TRUE" or "FALSE"; "%prop%" fails to parse and is shown as
            // given.
            this.valueCombo.Text = bool.TryParse(data, out value) ? (value ? "TRUE" : "FALSE") : data;
        }

        internal override string GetDataFromControls()
        {
            return this.valueCombo.Text;
        }

        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            return Enumerable.Empty<IErrorInfo>();
        }

        internal override void ShowError(IErrorInfo error)
        {
        }

        internal override Control GetControlToFocus()
        {
            return this.valueCombo;
        }
    }
}
