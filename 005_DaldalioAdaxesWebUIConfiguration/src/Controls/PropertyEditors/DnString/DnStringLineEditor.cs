/*
 * Adapts a text box that accepts distinguished names, possibly containing value references, to the
 * line editor contract. SetData configures the box and fills it, GetDataFromControls returns its
 * raw text, and GetErrors validates that text. ShowError then displays a returned error as a
 * balloon on the edit box. No state is kept besides the controls themselves.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.DnString
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Interop.Adsi.Schema;
    using Daldalio.Adaxes.Web.UI.Configuration.Resources;
    using Utils;
    using WinForms.Common.MVP;
    using WinForms.Common.Utils;

    using ErrorInfo = WinForms.Common.MVP.ErrorInfo;
    using Interop.Adsi;
    using Ldap;

    using Utils.Extensions;
    using Forms.Dialogs.SearchDn;

    internal sealed partial class DnStringLineEditor: BaseControls.AbstractLineEditor
    {
        public DnStringLineEditor()
        {
            this.InitializeComponent();
        }

        #region public methods

        internal override void SetData(string configType, string objectType, string propertyName, string data)
        {
            // The dialog data depends on both the configuration type and the property, and the
            // object type is passed as the only allowed type.
            var dialogData = DataFactory.CreateFor(configType, propertyName);
            this.valrefTBox.Configure(dialogData, new[] { objectType }, examplesLink);
            this.valrefTBox.EditBox.Text = data;
        }

        internal override string GetDataFromControls()
        {
            return this.valrefTBox.EditBox.Text;
        }

		/// <summary>
		/// Yields at most one error, since ValidateDN stops at the first problem it finds.
		/// </summary>
		internal override IEnumerable<IErrorInfo> GetErrors()
        {
            var text = valrefTBox.EditBox.Text;
            var error = ValidateDN(text);
            if (error != null)
                yield return error;
        }

        internal override void ShowError(IErrorInfo error)
        {
            if (error == null) return;

            // Errors that are not TextboxErrorInfo carry no position, so the balloon points at the
            // start of the text.
            var errorStartPos = 0;

            var textboxErrorInfo = error as TextboxErrorInfo;
            if (textboxErrorInfo != null)
                errorStartPos = textboxErrorInfo.ErrorStartPos;

            BalloonHelper.Show(toolTip, valrefTBox.EditBox, error.ErrorLevel, error.Title, error.Text, errorStartPos);
        }

        internal override Control GetControlToFocus()
        {
            return this.valrefTBox.EditBox;
        }

        private static IErrorInfo ValidateDN(string text)
        {
            // An empty value counts as valid here.
            if (String.IsNullOrEmpty(text))
                return null;
            
            var invalidValueRefPos = DNEditorValidator.GetFirstValueRefErrorPos(text);
            if (invalidValueRefPos > -1)
                return TextboxErrorInfo.CreateError("", Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, invalidValueRefPos);

            // Text with value references is a template resolved later, so it cannot be parsed as a
            // DN yet and is accepted once its references are well formed.
            if (DNEditorValidator.ContainsValueReferences(text)) 
                return null;

            try
            {
                // Only the constructor's InvalidDNException is used as the signal; the DN object
                // itself is discarded.
                new DN(text);
            }
            catch (InvalidDNException)
            {
                return ErrorInfo.CreateError("", Strings.InvalidValue, Strings.InvalidDN);
            }

            return null;
        }
        #endregion
    }
}
