using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls
{
    /// <summary>
    /// The panel of a property editor that its line editor shows in a <see cref="HostControlDialog"/>:
    /// it takes the property's value as text, edits it in its controls and gives the edited value
    /// back as text.
    /// </summary>
    internal abstract class BasePanelEditor : UserControl
    {
        /// <summary>Fills the controls from the value of the property of the object type.</summary>
        internal abstract void SetData(string configType, string objectType, string propertyName, string data);

        /// <summary>The value the controls hold, as the property's text.</summary>
        internal abstract string GetDataFromControls();

        /// <summary>What keeps the value in the controls from being accepted; none by default.</summary>
        internal virtual IEnumerable<IErrorInfo> GetErrors()
        {
            return Enumerable.Empty<IErrorInfo>();
        }

        /// <summary>Shows the error beside the control it concerns.</summary>
        internal virtual void ShowError(IErrorInfo error)
        {
        }

        /// <summary>The control that takes the focus when the panel is shown; null for the first one.</summary>
        internal virtual Control GetControlToFocus()
        {
            return null;
        }
    }
}
