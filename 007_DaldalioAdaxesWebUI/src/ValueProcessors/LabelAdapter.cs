/*
 * Default text viewer: wraps a non-null value in a label with the long-text-correct-wrap class.
 * The label text is the value's HTML-encoded ToString, or a short hex dump for byte arrays.
 * Derived adapters override ConvertValueToDisplayString to change only the text.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class LabelAdapter : ValueViewerAdapter
    {
        /// <summary>
        /// Byte arrays longer than this are cut off after 16 bytes.
        /// </summary>
        private const int NumberOfBytesToDisplay = 16;

        protected override WebControl CreateViewerForNotNullValue
            (ValueViewContext context, object value, KeyValueConfigurationCollection configParameters)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (value == null)
            {
                return null;
            }
            return new Label() { Text = ConvertValueToDisplayString(context, value), CssClass= "long-text-correct-wrap" };
        }

        protected virtual string ConvertValueToDisplayString(ValueViewContext context, object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Matches the exact byte[] type only. Example: bytes 10 and 255 give "0xa 0xff ",
            // lowercase with no zero padding and a trailing space; an empty array gives an empty
            // string.
            if (value.GetType() == typeof(byte[]))
            {
                byte[] data = (byte[])value;

                StringBuilder result = new StringBuilder();

                for (int i = 0; i < NumberOfBytesToDisplay && i < data.Length; ++i)
                {
                    result.Append("0x");
                    result.Append(data[i].ToString("x", CultureInfo.InvariantCulture));
                    result.Append(" ");
                }

                return result.ToString();
            }

            // Every other value is shown as its ToString, HTML-encoded.
            return HttpUtility.HtmlEncode(value.ToString());
        }
    }

}
