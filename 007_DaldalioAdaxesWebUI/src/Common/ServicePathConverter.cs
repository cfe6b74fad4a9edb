/*
 * When converting to a string, turns a null or empty value into the path of the file handling the
 * current request; a null value on a request for /App/Page.aspx yields /App/Page.aspx. Non-empty
 * values, other destination types, or the absence of an HTTP context fall through to the standard
 * string conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Converts <see langword="null"/> to current file path.
    /// </summary>
    public class ServicePathConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                string str = (string)value;
                if (string.IsNullOrEmpty(str))
                {
                    HttpContext httpContext = HttpContext.Current;
                    if (httpContext != null)
                    {
                        return httpContext.Request.FilePath;
                    }
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
