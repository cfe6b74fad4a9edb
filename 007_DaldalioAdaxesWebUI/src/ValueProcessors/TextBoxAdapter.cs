/*
 * Serves as both editor and search adapter around one TextBox, whose CSS class, mode and row count
 * are fixed at construction. Both interfaces are implemented explicitly and forward to the same
 * private CreateEditor, GetValue and SetValue methods. As a result, edit and search controls
 * behave alike and ignore their context. Two virtual hooks convert text, which subclasses override
 * to store other types, and search values pass through an overridable TypeConverter. Search
 * conditions default to a list of ten but can be narrowed per instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class TextBoxAdapter : IValueEditorAdapter, IValueSearchAdapter
    {
        /// <summary>
        /// Used when no condition list is passed; it covers text matching, presence and range
        /// comparisons.
        /// </summary>
        private static readonly SearchCondition[] defaultAllowedConditions = new SearchCondition[] {
            SearchCondition.Equals,
            SearchCondition.Contains,
            SearchCondition.DoesNotContain,
            SearchCondition.IsEmpty,
            SearchCondition.DoesNotEqual,
            SearchCondition.StartWith,
            SearchCondition.EndsWith,
            SearchCondition.IsGreaterOrEqual,
            SearchCondition.IsLessOrEqual,
            SearchCondition.IsNotEmpty,
        };

        private readonly IList<SearchCondition> allowedConditions;
        private static readonly StringConverter valueConverter = new StringConverter();

        private readonly string cssClass;
        private readonly TextBoxMode mode;
        private readonly int rows;


        /// <summary>
        /// The default instance uses the CSS class "textBox", a single line and no row count.
        /// </summary>
        public TextBoxAdapter()
            : this("textBox", TextBoxMode.SingleLine, 0)
        {
        }

        public TextBoxAdapter(string cssClass, TextBoxMode mode, int rows = 0)
            : this(cssClass, mode, rows, defaultAllowedConditions)
        {
        }

        public TextBoxAdapter(string cssClass, TextBoxMode mode, int rows, ICollection<SearchCondition> allowedConditions)
        {
            if (allowedConditions == null)
            {
                throw new ArgumentNullException("allowedConditions");
            }

            this.cssClass = cssClass;
            this.mode = mode;
            this.rows = rows;
            // The conditions are copied into a read-only list, so neither the caller nor a reader
            // of AllowedConditions can change them afterwards.
            this.allowedConditions = new List<SearchCondition>(allowedConditions).AsReadOnly();
        }


        #region IValueEditorAdapter Members

        WebControl IValueEditorAdapter.CreateEditor(ValueEditContext context)
        {
            return CreateEditor();
        }

        object IValueEditorAdapter.GetValue(WebControl editor)
        {
            return GetValue(editor);
        }

        int IValueEditorAdapter.GetValueMaskFlags(WebControl editor)
        {
            return 0;
        }

        void IValueEditorAdapter.SetValue(WebControl editor, object value)
        {
            SetValue(editor, value);
        }

        /// <summary>
        /// Configuration options are not supported: parsing returns null and Configure leaves the
        /// control unchanged.
        /// </summary>
        ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
        {
            return null;
        }

        void IValueEditorAdapter.Configure(WebControl editor, ValueEditorConfigurationOptions options)
        {
        }

        #endregion

        #region IValueSearchAdapter Members

        IList<SearchCondition> IValueSearchAdapter.AllowedConditions
        {
            get { return allowedConditions; }
        }

        TypeConverter IValueSearchAdapter.ValueConverter
        {
            get { return SearchValueConverter; }
        }

        WebControl IValueSearchAdapter.CreateEditor(ValueSearchContext context)
        {
            return CreateEditor();
        }

        object IValueSearchAdapter.GetValue(WebControl editor)
        {
            return GetValue(editor);
        }

        void IValueSearchAdapter.SetValue(WebControl editor, object value)
        {
            SetValue(editor, value);
        }
        #endregion

        protected virtual object ConvertStringToObject(string str)
        {
            // Blank text means no value, so an empty box yields null rather than "".
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            else
            {
                return str;
            }
        }

        protected virtual string ConvertObjectToString(object obj)
        {
            // Null is rejected, so SetValue cannot clear the box with a null value unless an
            // override handles null first.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return obj.ToString();
        }

        /// <summary>
        /// The base converter is one StringConverter shared by all instances; subclasses can return
        /// their own.
        /// </summary>
        protected virtual TypeConverter SearchValueConverter
        {
            get { return valueConverter; }
        }

        private WebControl CreateEditor()
        {
            TextBox textBoxEditor = new TextBox();
            textBoxEditor.CssClass = cssClass;
            textBoxEditor.TextMode = mode;

            // Rows apply only in multi-line mode and only when non-zero; for example, SingleLine
            // with 5 rows ignores the 5.
            if (textBoxEditor.TextMode == TextBoxMode.MultiLine && rows != 0)
            {
                textBoxEditor.Rows = rows;
            }

            return textBoxEditor;
        }

        private object GetValue(WebControl editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            TextBox textBoxEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<TextBox>(editor);

            // The conversion hook decides the returned type: the base returns the text, or null
            // when the text is empty.
            return ConvertStringToObject(textBoxEditor.Text);
        }

        private void SetValue(WebControl editor, object value)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            TextBox textBoxEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<TextBox>(editor);

            // Text goes through the overridable hook, so a subclass controls how stored objects
            // such as byte arrays appear in the box.
            textBoxEditor.Text = ConvertObjectToString(value);
        }
    }
}
