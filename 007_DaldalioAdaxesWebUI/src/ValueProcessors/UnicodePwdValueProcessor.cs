/*
 * Handles a password property whose stored form is the binary unicodePwd encoding. The editor
 * adapter converts between that encoding and the plain text held by a PasswordEditor: SetValue
 * decodes byte arrays, and GetValue always encodes the editor's text back. Search and view use a
 * default text box and label, and no parameters are passed to the client script.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using System;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class UnicodePwdValueProcessor : ValueProcessor
    {
        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.UnicodePwdValueProcessor"; }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            return null;
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new PasswordEditorAdapter();
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            return new TextBoxAdapter();
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new LabelAdapter();
        }

        private class PasswordEditorAdapter : IValueEditorAdapter
        {
            /// <summary>
            /// The edit context is not used; every object gets the same kind of editor.
            /// </summary>
            public WebControl CreateEditor(ValueEditContext context)
            {
                PasswordEditor control = new PasswordEditor();

                return control;
            }

            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }
                // The control is expected to be the PasswordEditor made by CreateEditor.
                PasswordEditor passEditor = 
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<PasswordEditor>(editor);
                
                // The text is always re-encoded, so callers get the binary form, not the string
                // that was typed.
                return AdsiConvert.ConvertPasswordToUnicodePwd(passEditor.Value);
            }

            public int GetValueMaskFlags(WebControl editor)
            {
                return 0;
            }

            public void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }
                PasswordEditor passEditor =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<PasswordEditor>(editor);
                string password;
                // A byte array is taken as the encoded form and decoded to text. Anything else is
                // cast to string, so null clears the editor and a value of any other type throws
                // InvalidCastException.
                byte[] pwd = value as byte[];
                if (pwd != null)
                    password = AdsiConvert.ConvertPasswordFromUnicodePwd(pwd);
                else 
                    password = (string)value;
                passEditor.Value = password;                
            }

            Configuration.ValueEditorConfigurationOptions
                IValueEditorAdapter.ParseConfigurationOptions(System.Configuration.KeyValueConfigurationCollection parameters)
            {
                return null;
            }

            void IValueEditorAdapter.Configure(WebControl editor, Configuration.ValueEditorConfigurationOptions options)
            { }
        }
    }
}
