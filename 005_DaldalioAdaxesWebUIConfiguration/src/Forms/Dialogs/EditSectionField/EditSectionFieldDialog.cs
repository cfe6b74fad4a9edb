/*
 * Hosts, in a fixed dialog, the field parameters editor chosen for a section field's property and
 * hands back the edited parameters. SetData must run before the dialog is shown. It looks up the
 * service schema for the configuration type, asks EditorControlFactory for an editor and lets that
 * editor fill the host panel. GetData returns the editor's result, or the dictionary passed in
 * unchanged when no editor could be made. OK closes with DialogResult.OK only once the editor
 * accepts its values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.EditSectionField
{
    /// <summary>
    /// Edits the parameters of one field of a form or view section: it hosts the field parameters
    /// editor that <see cref="EditorControlFactory"/> picks for the field's property above OK and
    /// Cancel. OK closes the dialog only when the editor accepts its values.
    /// </summary>
    internal class EditSectionFieldDialog : Form
    {
        /// <summary>
        /// The margin around the panel, between the buttons and at the edges, in pixels.
        /// </summary>
        private const int Gap = 8;

        private readonly Panel hostPanel;
        private readonly Button okButton;
        private readonly Button cancelButton;
        private AbstractSectionFieldParamsEditor editor;
        /// <summary>
        /// Kept so that GetData can return the original parameters when no editor exists.
        /// </summary>
        private Dictionary<string, string> data;

        public EditSectionFieldDialog()
        {
            this.hostPanel = new Panel { Location = new Point(Gap, Gap), Size = new Size(200, 165) };
            this.okButton = new Button { Text = "OK", Name = "okButton" };
            // Cancel closes the form through its DialogResult. OK has none, so OkButtonClick can
            // keep the dialog open when the values are invalid.
            this.cancelButton = new Button { Text = "Cancel", Name = "cancelButton", DialogResult = DialogResult.Cancel };

            this.SuspendLayout();
            this.hostPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Click += this.OkButtonClick;

            // With the default 75×23 button, the size is 200+16 = 216 wide and 165+23+24 = 212
            // high: panel, button row and three gaps.
            this.ClientSize = new Size(this.hostPanel.Width + 2 * Gap, this.hostPanel.Height + this.okButton.Height + 3 * Gap);
            // OK is at x = 216−150−16 = 50 and y = 212−23−8 = 181. Cancel is at x = 216−75−8 =
            // 133, which leaves an 8-pixel gap after OK's right edge at 125.
            this.okButton.Location = new Point(this.ClientSize.Width - 2 * this.okButton.Width - 2 * Gap, this.ClientSize.Height - this.okButton.Height - Gap);
            this.cancelButton.Location = new Point(this.ClientSize.Width - this.cancelButton.Width - Gap, this.okButton.Top);

            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.hostPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.ResumeLayout(false);
        }

        /// <summary>Shows the editor of the field, filled with the field's parameters.</summary>
        internal void SetData(string configurationType, string objectType, string propertyName, string propertyDisplayName,
            Dictionary<string, string> fieldData, IList<WebInterfaceSectionSettings> sections,
            WebInterfaceObjectControlType objectControlType)
        {
            this.data = fieldData;
            this.Text = propertyDisplayName;

            // Schema errors are passed to an empty callback and dropped. A null schema leaves the
            // editor null, and the panel stays empty.
            var schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configurationType, e => { });
            this.editor = schema == null ? null : EditorControlFactory.Create(schema, propertyName, objectControlType);
            if (this.editor != null)
            {
                this.editor.SetData(this.hostPanel, configurationType, objectType, propertyName, propertyDisplayName,
                    fieldData, sections, objectControlType);
            }
        }

        /// <summary>The field's parameters as edited.</summary>
        internal Dictionary<string, string> GetData()
        {
            // Without an editor, this is the same dictionary instance that SetData received.
            return this.editor == null ? this.data : this.editor.GetData();
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            // Invalid values show the editor's own error and return, so the dialog stays open with
            // DialogResult unset.
            if (this.editor != null && !this.editor.IsValid())
            {
                this.editor.ShowSpecificError();
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
