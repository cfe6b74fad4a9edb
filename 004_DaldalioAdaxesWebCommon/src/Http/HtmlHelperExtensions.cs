using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.Common.Http
{
	public static class HtmlHelperExtensions
	{
        /// <summary>
        /// Converts specified object to a string of JavaScript code that represents the object being converted.
        /// </summary>
        /// <param name="html">
        /// An instance of <see cref="HtmlHelper"/> that provides support for rendering HTML controls.
        /// </param>
        /// <param name="obj">Object to convert.</param>
        /// <returns>A string of JavaScript code that represents the object being converted.</returns>
        public static IHtmlString ToJson(this HtmlHelper html, object obj)
        {
            if (obj == null)
                return new HtmlString(string.Empty);

            var settings = new JsonSerializerSettings();
            // Uses the shared project serializer settings, so the JSON matches what the API sends.
            JsonConvertInitializer.Init(settings, null);

            var json = JsonConvert.SerializeObject(obj, settings);

            // The JSON comes back escaped as a JavaScript string body, not as an object literal.
            // It is meant to sit inside quotes and be parsed on the client.
            return html.EncodeJavascriptString(json);
        }

        /// <summary>
        /// Prepares passed string to use in JavaScript code.
        /// </summary>
        /// <param name="html">
        /// An instance of <see cref="HtmlHelper"/> that provides support for rendering HTML controls.
        /// </param>
        /// <param name="str">String to pepare.</param>
        /// <returns>Prepared string.</returns>
        public static IHtmlString EncodeJavascriptString(this HtmlHelper html, string str)
        {
            string result;
            if (string.IsNullOrEmpty(str))
                result = string.Empty;
            else
                result = HttpUtility.JavaScriptStringEncode(str);

            // Wrapped in HtmlString so Razor does not HTML-encode it a second time.
            return new HtmlString(result);
        }
    }
}
