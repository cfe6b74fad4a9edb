/*
 * Edits a reference to a security principal through the PrincipalEditor control, which opens a
 * picker dialog page with a given title. When the edit context names a domain, the picker gets
 * that domain and is limited to its forest; otherwise the search is not limited. Values travel as
 * strings, and an empty selection is reported as null. Configuration options are not supported.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using System;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class PrincipalEditorAdapter : IValueEditorAdapter
    {
        private readonly string dialogTitle;
        private readonly string dialogPage;
        private readonly string editorCssClass;

        public PrincipalEditorAdapter(string dialogTitle, string dialogPage, string editorCssClass)
        {
            // Only the dialog page is mandatory; the title and CSS class may be null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(dialogPage, "dialogPage");
            this.dialogTitle = dialogTitle;
            this.dialogPage = dialogPage;
            this.editorCssClass = editorCssClass;
        }

        #region IValueEditorAdapter Members

        public WebControl CreateEditor(ValueEditContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            PrincipalEditor editor = new PrincipalEditor();
            editor.CssClass = editorCssClass;
            editor.DialogPage = dialogPage;
            editor.DialogTitle = dialogTitle;

            // SearchOnlyInDomainForest is set on both branches, so the control's own default never
            // decides the search scope.
            if (!string.IsNullOrEmpty(context.ObjectDomain))
            {
                editor.Domain = context.ObjectDomain;
                editor.SearchOnlyInDomainForest = true;
            }
            else
            {
                editor.SearchOnlyInDomainForest = false;
            }

            return editor;
        }

        public object GetValue(WebControl editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            PrincipalEditor principalEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<PrincipalEditor>(editor);

            // Empty text becomes null, so an untouched picker reads as no value rather than as "".
            if (!string.IsNullOrEmpty(principalEditor.Value))
            {
                return principalEditor.Value;
            }
            return null;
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
            PrincipalEditor principalEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<PrincipalEditor>(editor);

            // The stored value is handed to the picker as a string, the same type GetValue
            // returns.
            principalEditor.Value = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
        }

        #endregion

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
