/*
 * Edits one timestamp property on a single line, in two modes keyed off ValueTextbox.ReadOnly. In
 * read-only mode the box shows Helper's display string while the field data holds the serialized
 * tick count. The value then changes only through the TimestampPanelEditor dialog, opened by the
 * action button or a double-click. Editable mode holds free text, either values with value
 * references or text Helper cannot parse; GetErrors validates that text and GetDataFromControls
 * serializes it when it converts. SetData must run before either dialog opens, because both
 * dialogs use the config type, property name and schema it stores.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Timestamp
{
    internal partial class TimestampLineEditor : BaseValrefActionLineEditor
    {
        /// <summary>
        /// Saved by SetData for the dialogs. The data field holds the serialized value while the
        /// box is read-only, and the raw text otherwise.
        /// </summary>
        private string configType;
        private string objectType;
        private string propertyName;
        private string data;
        private IAdmServiceSchema serviceSchema;

        public TimestampLineEditor()
        {
            InitializeComponent();
            InitControls();
        }

        internal override void SetData(string configTypeArg, string objectTypeArg, string propertyNameArg, string dataArg)
        {
            configType = configTypeArg;
            objectType = objectTypeArg;
            propertyName = propertyNameArg;
            data = dataArg;
            serviceSchema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(configType);

            // References are checked before parsing, so text that holds them is kept verbatim and
            // stays editable.
            if (TextBoxWithValueRef.ContainsValueReferences(data))
            {
                ValueTextbox.ReadOnly = false;
                ValueTextbox.Text = data;
                return;
            }

            long val;

            // Convertible input is normalized before it is stored: "never" becomes the
            // long.MaxValue digits and empty input becomes "0".
            if (Helper.TryConvert(data, out val))
            {
                ValueTextbox.ReadOnly = true;
                data = Helper.GetSerializedValue(val);
                ValueTextbox.Text = Helper.ConvertValueToDisplayString(data);
                return;
            }

            // Unparseable text stays editable, so GetErrors can flag it.
            ValueTextbox.ReadOnly = false;
            ValueTextbox.Text = data;
        }

        /// <summary>
        /// In editable mode, reference-free text that converts is returned serialized; anything
        /// else is returned exactly as typed.
        /// </summary>
        internal override string GetDataFromControls()
        {
            if (ValueTextbox.ReadOnly)
                return data;

            var res = ValueTextbox.Text;

            if (TextBoxWithValueRef.ContainsValueReferences(res))
                return res;

            long value;
            if (!Helper.TryConvert(res, out value))
                return res;

            var serText = Helper.GetSerializedValue(value);
            return serText;
        }

        /// <summary>
        /// Only editable text is checked, because a read-only value came from Helper or the dialog.
        /// A value-reference syntax error is reported with its position, and reference-free text
        /// must pass Helper.CanConvert.
        /// </summary>
        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            if (ValueTextbox.ReadOnly)
                yield break;

            var text = ValueTextbox.Text;

            if (string.IsNullOrEmpty(text))
                // empty values are valid
                yield break;

            var pos = TextBoxWithValueRef.GetFirstValueRefErrorPos(text);
            IErrorInfo error;

            if (pos > -1)
            {
                error = TextboxErrorInfo.CreateError("",
                    Web.UI.Configuration.Resources.Strings.InvalidValueRefTitle,
                    Web.UI.Configuration.Resources.Strings.InvalidValueRefText, pos);
                yield return error;
            }

            if (!TextBoxWithValueRef.ContainsValueReferences(text))
            {
                if (!Helper.CanConvert(text))
                {
                    error = ErrorInfo.CreateError("",
                        Web.UI.Configuration.Resources.Strings.InvalidValue,
                        Strings.DateTimeInvalidValueText);
                    yield return error;
                }
            }
        }

        /// <summary>
        /// A positional error points the balloon at the error's start inside the text box.
        /// </summary>
        internal override void ShowError(IErrorInfo error)
        {
            if (error == null)
                return;

            var errorPos = error as TextboxErrorInfo;
            if (errorPos == null)
                BalloonHelper.Show(toolTip, ValueTextbox, error.ErrorLevel, error.Title, error.Text);
            else
                BalloonHelper.Show(toolTip, ValueTextbox, errorPos.ErrorLevel, errorPos.Title, errorPos.Text, errorPos.ErrorStartPos);
        }

        /// <summary>
        /// A read-only box cannot take input, so focus goes to the button that opens the dialog.
        /// </summary>
        internal override Control GetControlToFocus()
        {
            if (ValueTextbox.ReadOnly)
                return ActionButton;

            return ValueTextbox;
        }

        internal override string ConvertValueToDisplayString(string dataArg)
        {
            var res = Helper.ConvertValueToDisplayString(dataArg);
            return res;
        }

        private void InitControls()
        {
            ValueTextbox.ReadOnly = true;
            ValueTextbox.HideCaret();
            // Focus can show the caret again, so it is hidden once more while the box is
            // read-only.
            ValueTextbox.GotFocus += (s, a) =>
                                         {
                                             if (ValueTextbox.ReadOnly)
                                                 ValueTextbox.HideCaret();
                                         };
            ValueTextbox.DoubleClick += OnValueTextboxDoubleClick;
            ActionButton.Click += (s, a) => InvokeActionDialog();
            ValrefButton.Click += (s, a) => InvokeValrefDialog();

        }

        /// <summary>
        /// Only read-only mode opens the dialog, which leaves double-click selection to editable
        /// text.
        /// </summary>
        private void OnValueTextboxDoubleClick(object sender, EventArgs e)
        {
            if (!ValueTextbox.ReadOnly)
                return;

            InvokeActionDialog();
        }

        /// <summary>
        /// Seeds the panel with the stored value, or with the typed text when the box is editable.
        /// On OK, the panel's serialized result replaces data and the line returns to read-only
        /// display; Cancel changes nothing. The using blocks dispose both the dialog and the panel.
        /// </summary>
        private void InvokeActionDialog()
        {
            var service = WebInterfaceConfigurationManager.Instance;
            var admService = service.GetService(configType, e => { });
            var schema = admService.GetSchemaOrDefault();
            var propDisplayName = WebInterfaceSchemaHelper.GetPropertyDisplayName(propertyName, schema);
            using (var dialog = new HostControlDialog())
            using (var page = new TimestampPanelEditor())
            {
                var dtArg = data;
                if (!ValueTextbox.ReadOnly)
                    dtArg = ValueTextbox.Text;
                page.SetData(configType, objectType, propertyName, dtArg);

                dialog.Text = propDisplayName;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.Host(page);
                var dr = dialog.ShowDialog(ParentForm);
                if (dr != DialogResult.OK)
                    return;
                
                data = page.GetDataFromControls();
                ValueTextbox.ReadOnly = true;
                ValueTextbox.Text = Helper.ConvertValueToDisplayString(data);
            }
        }

        /// <summary>
        /// On OK, inserts the chosen property as a value reference. Text without references, such
        /// as a formatted date, is cleared first so the reference is not mixed into it; otherwise
        /// the reference goes into the existing text. The line then becomes editable and data
        /// mirrors the text.
        /// </summary>
        private void InvokeValrefDialog()
        {
            using (var dialog = new AddPropertyDialog(serviceSchema))
            {
                Configure(dialog);
                var dr = dialog.ShowDialog(this);
                if (dr != DialogResult.OK)
                    return;

                var propName = dialog.PropertyName;
                if (!TextBoxWithValueRef.ContainsValueReferences(ValueTextbox.Text))
                    ValueTextbox.Text = string.Empty;

                TextBoxWithValueRef.InsertValueReference(ValueTextbox, propName);
                data = ValueTextbox.Text;
                ValueTextbox.ReadOnly = false;
            }
        }
    }
}
