/*
 * Provides single-line text box editing and searching and a label viewer for integer properties.
 * The CSS class is required at construction and can be changed later through a property. The
 * search adapter limits conditions to equality, inequality, prefix and presence.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class IntegerValueProcessor : ValueProcessor
    {
        private string editorCssClass;

        private static readonly SearchCondition[] allowedConditions = new SearchCondition[] {
            SearchCondition.Equals,
            SearchCondition.DoesNotEqual,
            SearchCondition.StartWith,
            SearchCondition.IsNotEmpty
        };

        public IntegerValueProcessor(string editorCssClass)
        {
            // Rejects a null or empty class up front, so the client parameters carry it unless the
            // property is later set to empty.
            ExceptionHelper.ThrowIfNullOrEmpty(editorCssClass, "editorCssClass");
            this.editorCssClass=editorCssClass;
        }

        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.IntegerValueProcessor"; }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(editorCssClass))
            {
                parameters.Add("editorCssClass", editorCssClass);
            }
            return parameters;
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            // Reads the property rather than the field, so a class set after construction is used.
            // The row count of 1 has no effect, because TextBoxAdapter applies rows only in
            // multi-line mode.
            return new TextBoxAdapter(EditorCssClass, System.Web.UI.WebControls.TextBoxMode.SingleLine, 1);
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            // Non-empty input comes back as a string through TextBoxAdapter's default conversion,
            // not as a parsed number.
            return new TextBoxAdapter(editorCssClass, System.Web.UI.WebControls.TextBoxMode.SingleLine, 0, allowedConditions);
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new LabelAdapter();
        }

        public string EditorCssClass
        {
            get { return editorCssClass; }
            set { editorCssClass = value; }
        }
    }
}
