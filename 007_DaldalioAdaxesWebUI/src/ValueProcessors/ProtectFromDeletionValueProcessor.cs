/*
 * Edits a protect-from-deletion flag with a labelled check box; viewing and searching come from
 * the Boolean processor it extends. The nested adapter creates the check box with a localized
 * caption, reads its state back as a bool and shows a null stored value as unchecked.
 * Configuration parameters are ignored.
 */
using System;

using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Configuration;

using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class ProtectFromDeletionValueProcessor : BooleanValueProcessor
    {
        public ProtectFromDeletionValueProcessor(string editorCssClass)
            : base(editorCssClass)
        {
        }

        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.ProtectFromDeletionValueProcessor"; }
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new CheckBoxAdapter(EditorCssClass);
        }

        private class CheckBoxAdapter : IValueEditorAdapter
        {
            private string editorCssClass;

            public CheckBoxAdapter(string editorCssClass)
            {
                this.editorCssClass = editorCssClass;
            }

            /// <summary>
            /// The context is never used, so unlike GetValue and SetValue this method has no null
            /// check.
            /// </summary>
            public WebControl CreateEditor(ValueEditContext context)
            {
                CheckBox editor = new CheckBox();
                editor.Text = Strings.ProtectFromAccidentalDeletion;
                // The "checkbox" class is always applied, and a configured class is appended after
                // it; for example, "wide" gives "checkbox wide".
                if (string.IsNullOrEmpty(editorCssClass))
                {
                    editor.CssClass = "checkbox";
                }
                else
                {
                    editor.CssClass = "checkbox " + editorCssClass;
                }
                return editor;
            }

            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }
                CheckBox checkBox = ValueProcessorHelper.EnsureParemeterIsCorrectType<CheckBox>(editor);
                // Always yields a bool and never null, so an unchecked box reads as false rather
                // than as a missing value.
                return checkBox.Checked;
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
                CheckBox checkBox = ValueProcessorHelper.EnsureParemeterIsCorrectType<CheckBox>(editor);
                // A null value shows as unchecked instead of going through the bool conversion
                // below.
                if (value == null)
                {
                    checkBox.Checked=false;
                    return;
                }
                bool boolValue = ValueProcessorHelper.EnsureParemeterIsCorrectType<bool>(value);
                checkBox.Checked = boolValue;
            }


            #region IValueEditorAdapter Members

            ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
            {
                return null;
            }

            void IValueEditorAdapter.Configure(WebControl editor, ValueEditorConfigurationOptions options)
            {
            }
            #endregion
        }
    }
}
