/*
 * Checks a proposed LDAP attribute name and reports the first problem as an ErrorInfo, or returns
 * null when the name passes. The checks run in order: missing, longer than 256 characters,
 * containing a character other than an ASCII letter, digit, hyphen or dot, and finally failing to
 * parse within an Adaxes DN.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	static class LDAPDisplayNameValidator
	{
		internal class ErrorInfo
		{
			private string shortText;

			/// <summary>
			/// Index of the offending character, or -1 when the error has no single position.
			/// </summary>
			public int ErrorPos { get; set; }

			public string Title { get; set; }

			public string Text { get; set; }

			public string ShortText
			{
				// Falls back to Text when no short text was set.
				get { return String.IsNullOrEmpty(shortText) ? Text : shortText; }
				set { shortText = value; }
			}
		}

		const RegexOptions regexOptions =
				  RegexOptions.IgnoreCase
				| RegexOptions.Compiled
				| RegexOptions.CultureInvariant;

		static readonly Regex invalidCharRx = new Regex
			(
			@"[^0-9a-z\-\.]",
			regexOptions
			);

		private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

		public static bool IsValid(string propertyName)
		{
			var firstErr = GetFirstError(propertyName);

			return firstErr == null;
		}

		public static ErrorInfo GetFirstError(string propertyName)
		{
			if (String.IsNullOrEmpty(propertyName))
			{
				return new ErrorInfo
				{
					ErrorPos = -1,
					Title = Strings.UnspecifiedParameter,
					Text = Strings.UnspecifiedParameterText,
				};
			}

			if (propertyName.Length > 256)
			{
				return new ErrorInfo
				{
					ErrorPos = -1,
					Title = Strings.ParameterInvalidLengthTitle,
					Text = Strings.ParameterInvalidLengthText,
				};
			}

			// Match.Index gives the first bad character, so "my_attr" yields ErrorPos 2.
			var match = invalidCharRx.Match(propertyName);
			if (match.Success)
			{
				var text = propertyName;

				// Names longer than 50 characters are cut to 50 characters plus "..." for the
				// message.
				if (text.Length > 50)
				{
					text = text.Substring(0, 50) + "...";
				}

				text = String.Format(ic, Strings.InvalidPropertyNameTextTemplate, text);

				return new ErrorInfo
				{
					ErrorPos = match.Index,
					Title = Strings.InvalidPropertyNameTitle,
					Text = text,
					ShortText = Strings.InvalidPropertyNameShortText
				};
			}

			try
			{
				// The name becomes the attribute type of a one-part DN, "name=test", so a parse
				// failure means the DN parser rejects it as an attribute name.
				var dn = new Adaxes.Ldap.DN(propertyName + "=test");
			}
			catch (Adaxes.Ldap.InvalidDNException)
			{
				var text = propertyName;

				if (text.Length > 50)
				{
					text = text.Substring(0, 50) + "...";
				}

				text = String.Format(ic, Strings.InvalidPropertyNameTextTemplate, text);

				return new ErrorInfo
				{
					ErrorPos = -1,
					Title = Strings.InvalidPropertyNameTitle,
					Text = text,
					ShortText = Strings.InvalidPropertyNameShortText
				};
			}
			return null;
		}
	}
}
