namespace Daldalio.Adaxes.Web.Common.Utils.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// Represents localization methods and settings that are based on a language and cultural conventions.
	/// </summary>
	public class ClientLocaleInfo
	{
		private string cultureName;
		private string languageName;
		private string shortDatePattern;
		private string shortTimePattern;


		/// <summary>
		/// Initializes a new instance of the <see cref="ClientLocaleInfo"/> class.
		/// </summary>
		/// <param name="cultureInfo">
		/// A culture.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="cultureInfo"/> is <see langword="null"/>
		/// </exception>
		public ClientLocaleInfo(CultureInfo cultureInfo)
		{
			if (cultureInfo == null)
			{
				throw new ArgumentNullException("cultureInfo");
			}

			this.cultureName = cultureInfo.Name;
			this.languageName = cultureInfo.TwoLetterISOLanguageName;

			// Patterns are turned into the client's notation once, at construction; the getters
			// return the converted strings.
			this.shortDatePattern = ConvertFormatToJSLike(cultureInfo.DateTimeFormat.ShortDatePattern);
			this.shortTimePattern = ConvertFormatToJSLike(cultureInfo.DateTimeFormat.ShortTimePattern);
		}


		/// <summary>
		/// Gets culture name.
		/// </summary>
		/// <value>
		/// Culture name.
		/// </value>
		public string CultureName
		{
			get { return this.cultureName; }
		}


		/// <summary>
		/// Gets language name.
		/// </summary>
		/// <value>
		/// Language name.
		/// </value>
		public string LanguageName
		{
			get { return this.languageName; }
		}


		/// <summary>
		/// Gets short date format.
		/// </summary>
		/// <value>
		/// A string representation of short date format.
		/// </value>
		public string ShortDatePattern
		{
			get { return this.shortDatePattern; }
		}


		/// <summary>
		/// Gets short time format.
		/// </summary>
		/// <value>
		/// A string representation of short time format.
		/// </value>
		public string ShortTimePattern
		{
			get { return this.shortTimePattern; }
		}


		/// <summary>
		/// Splits the .NET pattern into runs of one repeated character and swaps the runs found in
		/// the table; other runs and literals are copied unchanged. Example: "dddd, MMMM d" becomes
		/// "EEEE, MMMM d", and "h:mm tt" becomes "h:mm a".
		/// </summary>
		private static string ConvertFormatToJSLike(string netFormat)
		{
			// Keys are whole runs matched exactly, so "dd" or "ffff" are left unchanged; only
			// these lengths are swapped.
			var netToJS = new Dictionary<string, string>(StringComparer.Ordinal)
			{
				{ "dddd", "EEEE" },
				{ "ddd", "EEE" },
				{ "fff", "sss" },
				{ "gg", "GG" },
				{ "g", "G" },
				{ "tt", "a" },
			};
			
			var sbuilder = new StringBuilder(netFormat.Length + 1);

			for (int i = 0; i < netFormat.Length; i++)
			{
				char ch = netFormat[i];
				var cbuilder = new StringBuilder(4);
				cbuilder.Append(ch);
				
				// Advances the outer index past the run, so the next outer step starts at the
				// first different character.
				for (; i < netFormat.Length - 1; ++i)
				{
					char next = netFormat[i + 1];
					if (next != ch)
					{
						break;
					}

					cbuilder.Append(next);
				}

				string item = cbuilder.ToString();
				string jschunk;
				if (netToJS.TryGetValue(item, out jschunk))
				{
					sbuilder.Append(jschunk);
				}
				else
				{
					sbuilder.Append(item);
				}
			}

			return sbuilder.ToString();
		}
	}
}
