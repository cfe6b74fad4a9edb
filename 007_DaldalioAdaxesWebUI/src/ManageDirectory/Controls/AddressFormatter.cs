/*
 * Builds an HTML address block by HTML-encoding each of five parts and placing them into the
 * localized AddressFormat template. When any part is missing, it tidies up the <br/> separators
 * that the empty parts leave behind.
 */
using System.Text.RegularExpressions;
using System.Web;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class AddressFormatter
    {
        readonly string streetAddress;
        readonly string city;
        readonly string state;
        readonly string zipCode;
        readonly string country;

        public AddressFormatter(string streetAddress, string city, string state, string zipCode, string country)
        {
            this.streetAddress = streetAddress;
            this.city = city;
            this.state = state;
            this.zipCode = zipCode;
            this.country = country;
        }

        public string Format()
        {
            var formatted = string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.AddressFormat,
                HttpUtility.HtmlEncode(streetAddress), HttpUtility.HtmlEncode(city), HttpUtility.HtmlEncode(state),
                HttpUtility.HtmlEncode(zipCode), HttpUtility.HtmlEncode(country));

            // The cleanup runs only when at least one raw part is null or empty. For example, an
            // empty first part leaves a leading <br/>, which is removed, and breaks left next to
            // each other collapse into one.
            if (string.IsNullOrEmpty(this.streetAddress) || string.IsNullOrEmpty(this.city)
                || string.IsNullOrEmpty(this.state) || string.IsNullOrEmpty(this.zipCode)
                || string.IsNullOrEmpty(this.country))
            {
                formatted = removeStartBRsRegEx.Replace(formatted, string.Empty);
                formatted = removeFinishBRsRegEx.Replace(formatted, string.Empty);
                formatted = removeInnerDuplicatesBRsRegEx.Replace(formatted, "<br/>");
            }

            return formatted;
        }

        /// <summary>
        /// The patterns ignore case and take any whitespace after each break with them. They are
        /// static, so they are built once for all instances.
        /// </summary>
        static Regex removeStartBRsRegEx
            = new Regex(@"^(<br/>\s*)+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static Regex removeFinishBRsRegEx
            = new Regex(@"(<br/>\s*)+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static Regex removeInnerDuplicatesBRsRegEx
            = new Regex(@"(<br/>\s*)+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
}
