/*
 * Edits a property value through a text box flanked by a value-reference button and an action
 * button, keeping the raw value in the data field apart from what the box shows. SetData stores
 * the editing context, looks up the service schema, and picks a mode with Helper.CanConvert:
 * read-only when the value can be rendered as a display string, editable otherwise. The action
 * button, or a double-click in read-only mode, hosts a UserAccountControlPanelEditor in a dialog.
 * The panel's result becomes the new data, shown read-only. The value-reference button inserts a
 * property reference and leaves the box editable, so GetDataFromControls and GetErrors act on the
 * typed text from then on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UserAccountControl
{
    /// <summary>
    /// UserAccountControlLineEditor class allows to edit values of userAccountControl attribute/property.
    /// </summary>
    /// <remarks>
    /// LineEditor inpherited from BaseValrefActionLineEditor contains textbox and 2 buttons.
    /// When user push Valref button a detail screen which allow to choose attribute from managed object schema opens.
    /// When user push Action button a detail screen which help o edit userAccountControl value opens.
    /// </remarks>
    internal class UserAccountControlLineEditor : BaseValrefActionLineEditor
    {
        /// <summary>
        /// Context from SetData, passed on to the panel editor; propertyName also gives the dialog
        /// title.
        /// </summary>
        private string configType;
        private string objectType;
        private string propertyName;
        /// <summary>
        /// Raw stored value. While the box is read-only it shows only a display form, so this field
        /// is what gets returned.
        /// </summary>
        private string data;
        /// <summary>
        /// Set in SetData and handed to AddPropertyDialog, so SetData must run before the
        /// value-reference button is used.
        /// </summary>
        private IAdmServiceSchema serviceSchema;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Balloon target for ShowError; owned by components and disposed with it.
        /// </summary>
        private ToolTip toolTip;

        public UserAccountControlLineEditor()
        {
            this.InitializeComponent();
            this.InitControls();
        }

        internal override void SetData(string configTypeArg, string objectTypeArg,
            string propertyNameArg, string dataArg)
        {
            configType = configTypeArg;
            objectType = objectTypeArg;
            propertyName = propertyNameArg;
            data = dataArg;

            serviceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configType);

            // The read-only flag chosen here drives GetDataFromControls, GetErrors,
            // GetControlToFocus and the double-click handler.
            if (Helper.CanConvert(data))
            {
                ValueTextbox.ReadOnly = true;
                ValueTextbox.Text = Helper.ConvertValueToDisplayString(data);
            }
            else
            {
                ValueTextbox.ReadOnly = false;
                ValueTextbox.Text = data;
            }
        }

        internal override string GetDataFromControls()
        {
            // In read-only mode the box holds only a display form, so the stored raw value is
            // returned instead of the text.
            if (ValueTextbox.ReadOnly)
            {
                return data;
            }

            return ValueTextbox.Text;
        }

        /// <summary>
        /// Only editable text is checked. GetFirstValueRefErrorPos returns -1 when every value
        /// reference is well formed; otherwise it gives the index where the first bad reference
        /// starts.
        /// </summary>
        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            if (!ValueTextbox.ReadOnly)
            {
                string text = ValueTextbox.Text;

                int pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(text);
                if (pos > -1)
                {
                    var error = TextboxErrorInfo.CreateError(
                        string.Empty,
                        Strings.InvalidValueRefTitle,
                        Strings.InvalidValueRefText,
                        pos);
                    yield return error;
                }
            }
        }

        internal override void ShowError(IErrorInfo error)
        {
            if (null == error)
            {
                return;
            }

            // A TextboxErrorInfo carries a start position, so the balloon can point at the
            // offending character; other errors are shown without one.
            var textboxError = error as TextboxErrorInfo;
            if (null == textboxError)
            {
                BalloonHelper.Show(toolTip, ValueTextbox, error.ErrorLevel, error.Title, error.Text);
            }
            else
            {
                BalloonHelper.Show(toolTip, ValueTextbox, textboxError.ErrorLevel,
                    textboxError.Title, textboxError.Text, textboxError.ErrorStartPos);
            }
        }

        internal override Control GetControlToFocus()
        {
            // A read-only box with a hidden caret is not useful to type into, so focus goes to the
            // button that opens the editor.
            if (ValueTextbox.ReadOnly)
            {
                return ActionButton;
            }
            return ValueTextbox;
        }

        internal override string ConvertValueToDisplayString(string dataArg)
        {
            string data = Helper.ConvertValueToDisplayString(dataArg);

            return data;
        }

        private void InitControls()
        {
            // Starts in read-only mode with no caret until SetData picks the real mode.
            ValueTextbox.ReadOnly = true;
            ValueTextbox.HideCaret();

            ActionButton.Click += (sender, args) => InvokeActionDialog();
            ValueTextbox.DoubleClick += OnValueTextboxDoubleClick;
            ValrefButton.Click += (sender, args) => InvokeValrefDialog();
        }

        void OnValueTextboxDoubleClick(object sender, System.EventArgs e)
        {
            // In editable mode a double-click keeps its normal text-selection behaviour instead of
            // opening the dialog.
            if (!ValueTextbox.ReadOnly)
            {
                return;
            }
            InvokeActionDialog();
        }

        private void InvokeValrefDialog()
        {
            // Invoke 'Add property' dialog.
            using (var dialog = new Forms.AddPropertyDialog(serviceSchema))
            {
                Configure(dialog);

                var dialogResult = dialog.ShowDialog(this);
                if (dialogResult != DialogResult.OK)
                {
                    return;
                }

                string propertyReference = dialog.PropertyName;
                // Text without references is a literal or a display string, so it is cleared and
                // the new reference replaces it. Existing references are kept, and the new one is
                // inserted next to them.
                if (!TextBoxWithValueRef.ContainsValueReferences(ValueTextbox.Text))
                {
                    ValueTextbox.Text = string.Empty;
                }
                TextBoxWithValueRef.InsertValueReference(ValueTextbox, propertyReference);
                // Keeps data in step with the box, because switching to editable mode makes
                // GetDataFromControls read the text from here on.
                data = ValueTextbox.Text;

                ValueTextbox.ReadOnly = false;
            }
        }

        private void InvokeActionDialog()
        {
            // invoke window
            var configManager = WebInterfaceConfigurationManager.Instance;
            // Failures from GetService are ignored; GetSchemaOrDefault supplies the schema used
            // for the display name in the title.
            var admService = configManager.GetService(configType, e =>
            {
                    // do nothing - non critical error
            });

            var schema = admService.GetSchemaOrDefault();
            string propertyBinding =
                WebInterfaceSchemaHelper.GetPropertyDisplayName(propertyName, schema);

            using (var dialog = new BaseControls.HostControlDialog())
            using (var buttonEditor = new UserAccountControlPanelEditor())
            {
                // The panel starts from the stored data, not from the box text, so text typed in
                // editable mode is not passed to it.
                buttonEditor.SetData(configType, objectType,
                    propertyName, data);

                dialog.Text = propertyBinding;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.Host(buttonEditor);
                // Cancelling leaves both data and the box unchanged.
                var dialogResult = dialog.ShowDialog(this.ParentForm);
                if (dialogResult != DialogResult.OK)
                {
                    return;
                }

                // Apply dialog results:
                data = buttonEditor.GetDataFromControls();
                // An accepted result always returns the editor to read-only display mode.
                ValueTextbox.ReadOnly = true;
                ValueTextbox.Text = Helper.ConvertValueToDisplayString(data);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the toolTip, so disposing it frees the balloon tooltip too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // Control
            this.Name = "UserAccountControlLineEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
