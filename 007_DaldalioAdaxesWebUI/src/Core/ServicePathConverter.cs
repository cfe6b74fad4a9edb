/*
 * Converts a service path to text, substituting the current request's FilePath when the value is
 * null or empty; an empty path on a request for /Admin/Users.aspx becomes /Admin/Users.aspx.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Core
{
    public class ServicePathConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                string result = (string)value;
                if (string.IsNullOrEmpty(result))
                {
                    HttpContext httpContext = HttpContext.Current;
                    // Outside a request the empty value goes to the base converter.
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
