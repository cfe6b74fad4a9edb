/*
 * Shows, edits and searches GUID values that are held as byte arrays, presenting them as
 * hyphenated text. The processor hands out the same text box adapter type for editing and
 * searching, plus a label-based viewer. Both turn 16-byte arrays into the "D" string form using
 * the invariant culture. Typed text that parses as a GUID goes back as its byte array, while text
 * that does not parse stays a string, so partial input still works with StartWith.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.TypedObject;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class GuidValueProcessor : ValueProcessor
    {
        private string editorCssClass;

        public GuidValueProcessor(string editorCssClass)
        {
            this.editorCssClass = editorCssClass;
        }

        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.GuidValueProcessor"; }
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
            return new GuidTextBoxAdapter(editorCssClass);
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            return new GuidTextBoxAdapter(editorCssClass);
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new GuidViewerAdapter();
        }

        private class GuidViewerAdapter : LabelAdapter
        {
            protected override WebControl CreateViewerForNotNullValue(ValueViewContext context, object value, KeyValueConfigurationCollection configParameters)
            {
                // new Guid(byte[]) needs exactly 16 bytes; any other length throws
                // ArgumentException, which this method does not catch.
                byte[] guidArray = ValueProcessorHelper.EnsureParemeterIsCorrectType<byte[]>(value);
                Guid guid = new Guid(guidArray);
                // An empty format string selects the default "D" form: 32 lowercase hex digits
                // grouped 8-4-4-4-12 with hyphens.
                string guidStr = guid.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);

                return base.CreateViewerForNotNullValue(context, guidStr, configParameters);
            }
        }

        private class GuidTextBoxAdapter : TextBoxAdapter
        {
            /// <summary>
            /// Narrows the base text box conditions to the four that suit an identifier, leaving
            /// out containment and range comparisons.
            /// </summary>
            private static readonly SearchCondition[] allowedConditions = new SearchCondition[] {
                SearchCondition.Equals,
                SearchCondition.DoesNotEqual,
                SearchCondition.StartWith,
                SearchCondition.IsNotEmpty
            };

            private static readonly GuidByteArrayConverter searchValueConverter = new GuidByteArrayConverter();

            public GuidTextBoxAdapter(string cssClass)
                : base(cssClass, TextBoxMode.SingleLine, 0, allowedConditions)
            {
            }

            protected override object ConvertStringToObject(string str)
            {
                try
                {
                    // ToByteArray is the inverse of the Guid(byte[]) constructor used for display,
                    // so a value shown and then saved keeps its byte order.
                    return new Guid(str).ToByteArray();
                }
                catch (FormatException)
                {
                }
                catch (ArgumentException)
                {
                }
                // Reached when parsing fails. Null raises ArgumentNullException, which is caught
                // as ArgumentException, and "" or a fragment like "1a2b" raises FormatException.
                // The base then yields null for null or empty text and the raw string otherwise.
                return base.ConvertStringToObject(str);
            }

            protected override string ConvertObjectToString(object obj)
            {
                try
                {
                    byte[] guidArray = obj as byte[];
                    // Non-array values, and arrays whose length is not 16, fall through to the
                    // base, which calls ToString and throws on null.
                    if (guidArray != null)
                    {
                        return new Guid(guidArray).ToString(string.Empty, CultureInfo.InvariantCulture);
                    }
                }
                catch (ArgumentException)
                {
                }
                return base.ConvertObjectToString(obj);
            }

            /// <summary>
            /// Search values pass through the GUID-specific converter instead of the base's plain
            /// StringConverter.
            /// </summary>
            protected override TypeConverter SearchValueConverter
            {
                get { return searchValueConverter; }
            }
        }
    }
}
