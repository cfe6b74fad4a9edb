/*
 * A base processor for string properties. It edits with a text box in a configurable mode and row
 * count, searches with a single-line text box and views with a label. The CSS class, mode and rows
 * are sent to the client script only when they differ from empty, single-line and zero.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;


namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class StringValueProcessor : ValueProcessor
    {
        private string editorCssClass;
        private TextBoxMode textBoxMode;
        private int textBoxRows;

        /// <summary>
        /// A row count of 0 leaves the text box's own row setting untouched.
        /// </summary>
        public StringValueProcessor(string editorCssClass, TextBoxMode textBoxMode, int textBoxRows = 0)
        {
            this.editorCssClass = editorCssClass;
            this.textBoxMode = textBoxMode;
            this.textBoxRows = textBoxRows;
        }

        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.StringValueProcessor"; }
        }

        protected string EditorCssClass
        {
            get { return editorCssClass; }
        }

        protected TextBoxMode TextBoxMode
        {
            get { return textBoxMode; }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(editorCssClass))
            {
                parameters.Add("editorCssClass", editorCssClass);
            }
            if (textBoxMode != TextBoxMode.SingleLine)
            {
                parameters.Add("textBoxMode", textBoxMode);
            }
            if (textBoxRows != 0)
            {
                parameters.Add("textBoxRows", textBoxRows);
            }
            return parameters;
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            // Uses the EditorCssClass and TextBoxMode properties, which return the same fields
            // that CreateClientScriptParameters sends to the client.
            return new TextBoxAdapter(EditorCssClass, TextBoxMode, textBoxRows);
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            // Search is always single-line, so the row count passed on has no effect there;
            // TextBoxAdapter applies rows only in multi-line mode.
            return new TextBoxAdapter(editorCssClass, TextBoxMode.SingleLine, textBoxRows);
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new LabelAdapter();
        }
    }
}
