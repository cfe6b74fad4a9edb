using System.Collections.Generic;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Uses the account picker for editing; search and viewer adapters are not overridden in this
    /// class: they are those of the DN processor, a principal being named by its DN.
    /// </summary>
    public class PrincipalValueProcessor : DNValueProcessor
    {
        private string dialogTitle;
        private string dialogPage;
        private string editorCssClass;

        public PrincipalValueProcessor(string editorCssClass, string dialogPage, string dialogTitle)
            : base(editorCssClass, dialogPage, dialogTitle)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(editorCssClass, "editorCssClass");
            ExceptionHelper.ThrowIfNullOrEmpty(dialogPage, "dialogPage");

            this.dialogTitle = dialogTitle;
            this.dialogPage = dialogPage;
            this.editorCssClass = editorCssClass;
        }

        protected override string ClientScriptTypeName
        {
            // Editing here needs no client-side logic, so a placeholder script type is named.
            get { return "Daldalio.Adaxes.DummyValueProcessor"; }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            return null;
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new PrincipalEditorAdapter(dialogTitle, dialogPage, editorCssClass);
        }

    }
}
