using System.Collections.Generic;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls
{
    /// <summary>
    /// The one-line editor of a property value that <see cref="PropertyEditorControlFactory"/> picks
    /// for a property: it takes the property's value as text, edits it in its controls and gives the
    /// edited value back as text.
    /// </summary>
    internal abstract class AbstractLineEditor : UserControl
    {
        /// <summary>Fills the controls from the value of the property of the object type.</summary>
        internal abstract void SetData(string configType, string objectType, string propertyName, string data);

        /// <summary>The value the controls hold, as the property's text.</summary>
        internal abstract string GetDataFromControls();

        /// <summary>What keeps the value in the controls from being accepted.</summary>
        internal abstract IEnumerable<IErrorInfo> GetErrors();

        /// <summary>Shows the error beside the control it concerns.</summary>
        internal abstract void ShowError(IErrorInfo error);

        /// <summary>The control that takes the focus when the editor is shown.</summary>
        internal abstract Control GetControlToFocus();

        /// <summary>The text that shows the value in a list; the value itself by default.</summary>
        internal virtual string ConvertValueToDisplayString(string data)
        {
            return data;
        }
    }
}
