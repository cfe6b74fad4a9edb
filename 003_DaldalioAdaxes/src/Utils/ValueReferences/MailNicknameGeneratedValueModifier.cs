using System;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Transforms a string value to be the correct mail nickname. 
	/// If the value is not a <see cref="String"/>, returns the value without modifying it.
	/// </summary>
	public class MailNicknameGeneratedValueModifier : IGeneratedValueModifier
	{
		#region Fields

		/// <summary>
		/// Instance of <see cref="Directory.DirectoryTypes"/>.
		/// </summary>
		private readonly DirectoryTypes directoryTypes;

		/// <summary>
		/// The Object class.
		/// </summary>
		private readonly string objectType;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="directoryTypes">Instance of <see cref="DirectoryTypes"/>.</param>
		/// <param name="objectType">The Object class.</param>
		public MailNicknameGeneratedValueModifier(DirectoryTypes directoryTypes, string objectType)
		{
			this.directoryTypes = directoryTypes;
			this.objectType = objectType;
		}
		#endregion

		#region IGeneratedValueModifier members

		/// <summary>
		/// Modifies the <paramref name="value"/>.
		/// </summary>
		/// <param name="value">Value to modify. If not a <see cref="String"/>, returns <paramref name="value"/> without modifying it.</param>
		/// <returns>The modified value.</returns>
		public object Modify(object value)
		{
			string mailNickname = value as string;
			if (mailNickname == null)
			{
				return value;
			}

			// The reduced character set for groups applies only when the object type is "group"
			// and the directory is AzureAD. Every other combination takes the wider set below.
			bool azureAD = this.directoryTypes == DirectoryTypes.AzureAD;
			bool groupAndAzureAD = (!string.IsNullOrEmpty(this.objectType) && this.objectType.Equals("group", StringComparison.OrdinalIgnoreCase)) && azureAD;

			// Transliterating comes before trimming and filtering, so converted characters can
			// still pass the ASCII checks below.
			mailNickname = AsciiTransliterator.Transliterate(mailNickname);				
			mailNickname = mailNickname.Trim();
			// Removes leading and trailing dots so that the result never starts with a dot.
			// Interior runs of dots are collapsed in the loop.
			mailNickname = mailNickname.Trim(new char[] {'.'});
			StringBuilder sb = new StringBuilder(mailNickname.Length);

			for (int i = 0; i < mailNickname.Length; i++)
			{
				char val = mailNickname[i];
				if (val == '.')
				{
					// Keeps a dot only if the previous source character was not a dot. For
					// example, "a..b" becomes "a.b". This compares the input, not the output, so a
					// dot that follows a dropped character is still kept.
					if (i > 0 && mailNickname[i - 1] != '.')
					{
						sb.Append(val);
					}
				}
				else if ((val >= 'a' && val <= 'z') || (val >='A' && val <= 'Z'))
				{
					// A letter that follows a space is capitalised. The space itself is dropped,
					// so "john smith" becomes "johnSmith".
					if (i > 0 && mailNickname[i - 1] == ' ')
					{
						val = char.ToUpper(val, CultureInfo.InvariantCulture);
					}
					sb.Append(val);
				}
				else if ((val >= '0' && val <= '9'))
				{
					sb.Append(val);
				}
				else if (groupAndAzureAD)
				{
					switch (val)
					{
						case '\'' :
						case '-' :
						case '_' :
							sb.Append(val);
							// continue skips the extended-character check below. For groups in
							// AzureAD, only letters, digits, dots, the apostrophe, the hyphen and
							// the underscore survive.
							continue;
						default :
							continue;
					}
				}
				else switch (val)
				{
					case '!':
					case '#' :
					case '$' :
					case '%' :
					case '&' :
					case '\'':
					case '*' :
					case '+' :
					case '-' :
					case '/' :
					case '=' :
					case '?' :
					case '^' :
					case '_' :
					case '`' :
					case '{' :
					case '|' :
					case '}' :
					case '~' :
						sb.Append(val);
						continue;
				}
				// Characters not handled above pass only if they fall in this range. Anything
				// else, including spaces, is dropped.
				if (val >= '¡' && val <= 'ÿ') // or allowed extended characters.
				{
					sb.Append(val);
				}
			}

			// An input made up only of dropped characters returns null instead of an empty string.
			return sb.Length == 0 ? null : sb.ToString();
		}
		#endregion
	}
}
