/*
 * Shows an integer group type as read-only text and edits it through a modal dialog. SetData
 * stores the raw value and its arguments. Clicking the button or double-clicking the text box
 * opens a GroupTypePanelEditor, which is seeded with the stored arguments. Only on OK does the
 * panel's result replace the stored value and refresh the text. GetDataFromControls returns the
 * stored string, not anything parsed back from the display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.GroupType
{
    /// <remarks>configurable</remarks>
    internal class GroupTypeLineEditor : BaseActionLineEditor
    {
        /// <summary>
        /// The SetData arguments are kept so the dialog opened later can receive the same context.
        /// </summary>
        private string configType;
        private string objectType;
        private string propertyName;
        /// <summary>
        /// Raw group type value as an integer string; it changes only through SetData or a
        /// confirmed dialog.
        /// </summary>
        private string data;

        public GroupTypeLineEditor()
        {
            this.InitializeComponent();
            this.InitControls();
        }

        #region LineEditor Overrides

        internal override void SetData(string configTypeArg, string objectTypeArg, string propertyNameArg, string dataArg)
        {
            configType = configTypeArg;
            objectType = objectTypeArg;
            propertyName = propertyNameArg;
            data = dataArg;

            this.ValueTextbox.Text = this.ConvertValueToDisplayString(data);
        }

        internal override string GetDataFromControls()
        {
            return data;
        }

        internal override IEnumerable<IErrorInfo> GetErrors()
        {
            // Every value is treated as valid, so no errors are ever produced and ShowError has
            // nothing to show.
            yield break;
        }

        internal override void ShowError(IErrorInfo error)
        {
        }

        internal override Control GetControlToFocus()
        {
            // The text box is read-only with a hidden caret, so focus goes to the button that
            // opens the editor.
            return this.ActionButton;
        }

        #endregion

        internal override string ConvertValueToDisplayString(string dataArg)
        {
            if (string.IsNullOrEmpty(dataArg))
            {
                return string.Empty;
            }
            int val;
            // Text that cannot be parsed is treated as 0, which matches no scope and no security
            // flag.
            if(!Int32.TryParse(dataArg, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
            {
                val = 0;
            }

            var groupType = (ADS_GROUP_TYPE_ENUM)val;

            var scope = "";
            
            // The scope checks run in a fixed order, so the first matching flag decides the scope.
            // Example: "-2147483646" is global (2) plus security enabled (0x80000000), giving the
            // scope Global and then " Security" appended.
            if (groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP))
            {
                scope = Strings.Local;
            }
            else if (groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP))
            {
                scope = Strings.Global;
            }
            else if(groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP))
            {
                scope = Strings.Universal;
            }

            var strType = "";
            if (groupType.Has(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED))
            {
                strType = scope + " " + Strings.Security;
            }
            else
            {
                // With no security flag, the type text is the scope alone, and it is empty when no
                // scope matched.
                strType = scope;
            }

            var text = String.Format(System.Globalization.CultureInfo.InvariantCulture, Strings.GroupTypeTemplate, strType);
            return text;
        }


        private void InitControls()
        {
            this.ValueTextbox.ReadOnly = true;
            
            this.ValueTextbox.HideCaret();

            this.ActionButton.Click += (sender, args) => this.InvokeDialog();
            this.ValueTextbox.DoubleClick += (sender, args) => this.InvokeDialog();
        }

        private void InvokeDialog()
        {
            var cfgManager = WebInterfaceConfigurationManager.Instance;
            // The error callback passed here is empty, so failures reported through it are
            // ignored.
            var service = cfgManager.GetService(this.configType,
                e => { });
            var schema = service.GetSchemaOrDefault();
            var uiName = WebInterfaceSchemaHelper.GetPropertyDisplayName(this.propertyName, schema);

            using (var dialog = new Controls.PropertyEditors.BaseControls.HostControlDialog())
            using (var ctrl = new GroupTypePanelEditor())
            {
                ctrl.SetData(configType, objectType, propertyName, data);

                dialog.Text = uiName;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.Host(ctrl);

                // On cancel, both the stored value and the displayed text stay unchanged.
                if (dialog.ShowDialog(ParentForm) != DialogResult.OK)
                {
                    return;
                }

                this.data = ctrl.GetDataFromControls();
            }

            // This runs after the using block has disposed the dialog and panel, and only after
            // OK.
            this.ValueTextbox.Text = this.ConvertValueToDisplayString(data);
        }

        #region Designer autoggenerated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion Designer autoggenerated code

    }
}
