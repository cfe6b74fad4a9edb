/*
 * Turns a resolved value into a mail nickname in three stages: ASCII transliteration, the base
 * cleanup, then a character-by-character whitelist. ASCII letters and digits are always kept.
 * Periods are kept only singly. A letter that follows a space is uppercased. The extra punctuation
 * that is allowed depends on whether the context is a group in an Azure AD directory.
 */
using System;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class MailNicknameValueWithValueReferences : TrimSpacesPropertyValueWithSingleExpression
	{
		public MailNicknameValueWithValueReferences(string valueReferenceExpression, Syntax syntax, ResolveValueReferenceContext context)
			: base(valueReferenceExpression, syntax)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			this.directoryTypes = context.DirectoryTypes;
			this.objectType = context.ObjectClass;
		}

		protected override string RemoveInvalidChars(string str)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str");
			}

			// For an Azure AD group only the apostrophe, hyphen and underscore are kept besides
			// letters, digits and periods. Every other case uses the wider list below.
			bool isAAd = this.directoryTypes == DirectoryTypes.AzureAD;
			bool isGroup = !string.IsNullOrEmpty(this.objectType) && this.objectType.Equals("group", StringComparison.OrdinalIgnoreCase);

			str = AsciiTransliterator.Transliterate(str);
			str = base.RemoveInvalidChars(str);

			// After this trim the loop never sees a leading or trailing period. Inside the loop, a
			// period that directly follows another is dropped, so "a..b" becomes "a.b".
			str = str.Trim('.');

			StringBuilder stb = new StringBuilder(str.Length);

			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];

				if (c == '.')
				{
					if (i != 0 && str[i - 1] != '.')
					{
						stb.Append(c);
					}
				}
				else if ((c >= 'a' && c <= 'z') ||
					 (c >= 'A' && c <= 'Z'))
				{
					// The check looks at the input string, and the space itself is dropped later,
					// so "john smith" becomes "johnSmith".
					if (i > 0 && str[i - 1] == ' ')
					{
						c = char.ToUpper(c, CultureInfo.InvariantCulture);
					}

					stb.Append(c);
				}
				else if (c >= '0' && c <= '9')
				{
					stb.Append(c);
				}
				else if (isGroup && isAAd)
				{
					switch (c)
					{
						case '\'': // 0x27
						case '-':  // 0x2d
						case '_':  // 0x5f
							stb.Append(c);
							break;
					}
				}
				else
				{
					switch (c)
					{
						case '!':  // 0x21
						case '#':  // 0x23
						case '$':  // 0x24
						case '%':  // 0x25
						case '&':  // 0x26
						case '\'': // 0x27
						case '*':  // 0x2a
						case '+':  // 0x2b
						case '-':  // 0x2d
						case '/':  // 0x2f
						case '=':  // 0x3d
						case '?':  // 0x3f
						case '^':  // 0x5e
						case '_':  // 0x5f
						case '`':  // 0x60
						case '{':  // 0x7b
						case '|':  // 0x7c
						case '}':  // 0x7d
						case '~':  // 0x7e
							stb.Append(c);
							break;
						default:
							// Characters not in the list are kept only if they fall in the Latin-1
							// range U+00A1 to U+00FF.
							if (c >= '\u00A1' && c <= '\u00FF')
							{
								stb.Append(c);
							}
							break;
					}
				}
			}

			return stb.ToString();
		}

		private readonly Directory.DirectoryTypes directoryTypes;
		private string objectType;
	}
}
