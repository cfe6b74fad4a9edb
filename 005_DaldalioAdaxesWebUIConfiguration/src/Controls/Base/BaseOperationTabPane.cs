using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.Base
{
    /// <summary>
    /// Base of the panes that edit an operation's settings in the operations customization dialog:
    /// loads them from and saves them to the operation, validates them and reports each change.
    /// </summary>
    internal abstract class BaseOperationTabPane : UserControl, IOperationParametersEditor
    {
        /// <summary>
        /// Occurs when the user changes a value in the pane.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Gets the title of the pane's tab: the pane's text.
        /// </summary>
        [Browsable(false)]
        public virtual string TabTitle
        {
            get { return Text; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the pane's tab is selected when it is added.
        /// </summary>
        [DefaultValue(false)]
        public bool MustBeActive { get; set; }

        /// <summary>
        /// Gets a value indicating whether the pane edits the given operation.
        /// </summary>
        public virtual bool CanEdit(WebInterfaceOperationSettings operation)
        {
            return true;
        }

        public abstract void SetData(WebInterfaceOperationSettings operation);

        public abstract void GetDataFromControl(WebInterfaceOperationSettings operation);

        /// <summary>
        /// Gets a value indicating whether the values in the pane can be saved.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Shows the user what makes the values invalid.
        /// </summary>
        public virtual void ShowError()
        {
        }

        /// <summary>
        /// Raises <see cref="Changed"/>; the panes subscribe it to their controls' change events.
        /// </summary>
        protected void OnChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, e);
        }
    }
}
