using System;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.Base
{
    /// <summary>
    /// An editor of an operation's settings shown as a tab of the operations customization dialog.
    /// </summary>
    internal interface IOperationParametersEditor
    {
        /// <summary>
        /// Occurs when the user changes a value in the editor.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Gets the title of the editor's tab.
        /// </summary>
        string TabTitle { get; }

        /// <summary>
        /// Gets a value indicating whether the editor's tab is selected when it is added.
        /// </summary>
        bool MustBeActive { get; }

        void SetData(WebInterfaceOperationSettings operation);

        void GetDataFromControl(WebInterfaceOperationSettings operation);
    }
}
