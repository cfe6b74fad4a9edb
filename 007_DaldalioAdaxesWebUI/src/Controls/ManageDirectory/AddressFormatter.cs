/*
 * Builds an HTML address from five parts by HTML-encoding each one and filling the localized
 * AddressFormat string. When any part is null or empty, runs of <br/> tags left behind are trimmed
 * at both ends and collapsed inside.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using System.Text.RegularExpressions;
using System.Web;

using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class AddressFormatter
	{
		private readonly string streetAddress;

		private readonly string city;

		private readonly string state;

		private readonly string zipCode;

		private readonly string country;

		public AddressFormatter(string streetAddress, string city, string state,
			string zipCode, string country)
		{
			this.streetAddress = streetAddress;
			this.city = city;
			this.state = state;
			this.zipCode = zipCode;
			this.country = country;
		}
		
		public string Format()
		{
			// Placeholders {0} to {4} receive street, city, state, zip code and country, in that
			// order.
			string format = ManageDirectoryStrings.AddressFormat;
			string result = string.Format(
				CultureInfo.CurrentCulture,
				format,
                HttpUtility.HtmlEncode(streetAddress),
                HttpUtility.HtmlEncode(city),
                HttpUtility.HtmlEncode(state),
                HttpUtility.HtmlEncode(zipCode),
                HttpUtility.HtmlEncode(country));

			// Example, assuming a format that joins parts with <br/>: an empty city yields
			// "a<br/><br/>b", which the inner pass turns into "a<br/>b". Matching ignores case,
			// takes the whitespace after each tag, and covers only the exact "<br/>" spelling.
			if (string.IsNullOrEmpty(streetAddress) ||
				string.IsNullOrEmpty(city) ||
				string.IsNullOrEmpty(state) ||
				string.IsNullOrEmpty(zipCode) ||
				string.IsNullOrEmpty(country))
			{
				result = removeStartBRsRegEx.Replace(result, string.Empty);
				result = removeFinishBRsRegEx.Replace(result, string.Empty);
				result = removeInnerDuplicatesBRsRegEx.Replace(result, "<br/>");
			}
			return result;
		}

		static Regex removeStartBRsRegEx = new Regex(
			"^(<br/>\\s*)+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		static Regex removeFinishBRsRegEx = new Regex(
			"(<br/>\\s*)+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		static Regex removeInnerDuplicatesBRsRegEx = new Regex(
			"(<br/>\\s*)+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		private enum TrimBRsState
		{
			BeforeAnyText,

			TextAppears,

			BRAppears
		}
	}
}
