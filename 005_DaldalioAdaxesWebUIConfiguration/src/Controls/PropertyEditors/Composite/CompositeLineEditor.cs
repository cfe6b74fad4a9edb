using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Composite
{
    /// <summary>
    /// Hosts the line editor that <see cref="PropertyEditorControlFactory"/> picks for the selected
    /// property, swapping it when another property is selected.
    /// </summary>
    internal class CompositeLineEditor : UserControl
    {
        private readonly Dictionary<Type, AbstractLineEditor> cache = new Dictionary<Type, AbstractLineEditor>();
        private AbstractLineEditor editor;

        /// <summary>Shows the editor of the property, filled with its value.</summary>
        internal void ChangeEditor(string configType, string objectType, string propertyName, string value)
        {
            var schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configType, e => { });
            var next = PropertyEditorControlFactory.Create(this.cache, schema, propertyName);
            this.cache[next.GetType()] = next;

            this.SuspendLayout();
            if (!ReferenceEquals(next, this.editor))
            {
                if (this.editor != null)
                {
                    this.Controls.Remove(this.editor);
                }
                this.editor = next;
                this.editor.Dock = DockStyle.Fill;
                this.Controls.Add(this.editor);
            }
            this.editor.SetData(configType, objectType, propertyName, value);
            this.ResumeLayout(true);
        }

        /// <summary>The value in the editor; null when no property is selected.</summary>
        internal string GetData()
        {
            return this.editor == null ? null : this.editor.GetDataFromControls();
        }

        /// <summary>Whether the editor holds a value it accepts.</summary>
        internal bool IsValid()
        {
            return this.editor == null || !this.editor.GetErrors().Any();
        }

        /// <summary>Shows the editor's first error.</summary>
        internal void ShowError()
        {
            if (this.editor == null)
            {
                return;
            }
            var error = this.editor.GetErrors().FirstOrDefault();
            if (error != null)
            {
                this.FocusMainControl();
                this.editor.ShowError(error);
            }
        }

        /// <summary>Puts the focus into the editor.</summary>
        internal void FocusMainControl()
        {
            if (this.editor == null)
            {
                return;
            }
            var control = this.editor.GetControlToFocus() ?? this.editor;
            control.Focus();
        }
    }
}
