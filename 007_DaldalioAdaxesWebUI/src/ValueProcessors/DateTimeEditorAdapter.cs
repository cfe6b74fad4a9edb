/*
 * Connects a DateTimePicker control to both the editing and the searching interfaces for date/time
 * values. The create methods build a new picker, GetValue reads its nullable DateTime, and
 * SetValue writes one back; the configuration hooks do nothing. Search offers equality, emptiness
 * and the two range comparisons, with text conversion through a shared DateTimeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Adapter that implements <see cref="IValueEditorAdapter"/> interface to process input from
    /// <see cref="DateTimePicker"/> control.
    /// </summary>
    public class DateTimeEditorAdapter : IValueEditorAdapter, IValueSearchAdapter
    {
        #region Fields

        /// <summary>
        /// Static, so one converter is shared by every adapter instance.
        /// </summary>
        private static readonly DateTimeConverter valueConverter = new DateTimeConverter();

        private static readonly SearchCondition[] allowedConditions = new[] {
            SearchCondition.Equals, SearchCondition.DoesNotEqual, SearchCondition.IsNotEmpty,
            SearchCondition.IsEmpty, SearchCondition.IsLessOrEqual,
            SearchCondition.IsGreaterOrEqual
        };

        #endregion

        #region IValueEditorAdapter Members

        /// <summary>
        /// A null context throws, but the picker itself takes nothing from the context.
        /// </summary>
        public WebControl CreateEditor(ValueEditContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            var editor = new DateTimePicker();
            return editor;
        }

        public object GetValue(WebControl editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            var fieldEditor = editor.EnsureParemeterIsCorrectType<DateTimePicker>();

            DateTime? value = fieldEditor.Value;

            // A null picker value comes back as a null reference; otherwise the result is the
            // boxed DateTime.
            return (value == null) ? null : value;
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

            var fieldEditor = editor.EnsureParemeterIsCorrectType<DateTimePicker>();

            // A null value clears the picker instead of reaching the type check below.
            if (value == null)
            {
                fieldEditor.Value = null;
                return;
            }

            fieldEditor.Value = value.EnsureParemeterIsCorrectType<DateTime>();
        }

        /// <summary>
        /// Returns null, and Configure ignores its input, so configuration parameters have no
        /// effect on this editor.
        /// </summary>
        ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(
            KeyValueConfigurationCollection parameters)
        {
            return null;
        }

        void IValueEditorAdapter.Configure(WebControl editor, ValueEditorConfigurationOptions options)
        { }

        #endregion

        #region IValueSearchAdapter Members

        public IList<SearchCondition> AllowedConditions
        {
            get
            {
                return allowedConditions;
            }
        }

        public TypeConverter ValueConverter
        {
            get
            {
                return valueConverter;
            }
        }

        /// <summary>
        /// Same as the edit path: a null context throws, and otherwise a new picker is returned.
        /// </summary>
        public WebControl CreateEditor(ValueSearchContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var editor = new DateTimePicker();
            return editor;
        }
        #endregion
    }
}
