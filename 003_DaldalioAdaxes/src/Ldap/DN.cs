namespace Daldalio.Adaxes.Ldap
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using Daldalio.Adaxes.Utils;
	using Rs = Daldalio.Adaxes.Adsi.Resources.Strings;

	/// <summary>
	/// Distinguished name container.
	/// </summary>
	public class DN : IComparable<DN>{
      /// <summary>
      /// String comparer used to compare DNs.
      /// </summary>
			public static readonly StringComparer StringComparer = StringComparer.InvariantCultureIgnoreCase;

		/// <summary>
		/// Index 0 is the leaf (leftmost RDN) and the last entry is the top of the tree. Parent,
		/// Leaf, ToString, IsDescendantOf and CompareTo all depend on this order.
		/// </summary>
		private readonly List<Rdn> rdns;

		/// <summary>
		/// Initializes a new instance of the <see cref="DN"/> class.
		/// </summary>
		public DN()
		{
			this.rdns = new List<Rdn>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DN"/> class.
		/// </summary>
		/// <param name="dn">The DN string.</param>
		public DN(string dn)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			
			this.rdns = new List<Rdn>();

			Parse(dn);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DN"/> class.
		/// </summary>
		/// <param name="other">The rdn to create dn from.</param>
		public DN(DN other)
		{
			if (other == null)
				throw new ArgumentNullException("other");

			this.rdns = new List<Rdn>(other.rdns.Count);
			for (int i = 0; i < other.rdns.Count; i++)
			{
				Rdn rdn = new Rdn(other.rdns[i]);
				rdns.Add(rdn);  // since 'other.rdns[i]' was taken from a sorted list, then 
								// we can add result items directly, without 'AddLeaf' check
			}
		}

		/// <summary>
		/// Gets the relative distinguished names.
		/// </summary>
		public IReadOnlyList<Rdn> Rdns
		{
			get {return rdns;}
		}

		/// <summary>
		/// Gets the Distinguished Name container parent. Returns an empty container if the Distinguished Name is empty.
		/// </summary>
		public DN Parent 
		{
			get
			{
				// The clone drops its leaf, so the original keeps its RDNs. An empty DN yields
				// another empty DN, never null.
				if (rdns.Count >= 1)
				{
					// clone
					DN other = new DN(this);
					other.rdns.RemoveAt(0);
					return other;
				}
				else
				{
					return new DN();
				}
			}
		}

		/// <summary>
		/// Gets the relative distinguished name. Returns an empty object if the Distinguished Name is empty.
		/// </summary>
		public Rdn Leaf
		{
			get 
			{
				if (rdns.Count > 0)
				{
					return new Rdn(rdns[0]);  // create rdn with lowercase pairs
				}
				else
				{
					return new Rdn();
				}
			}
		}

		/// <summary>
		/// This is a character state machine. The current Rdn collects type=value parts until ','
		/// or ';' closes it, and '+' adds another part to the same RDN. The buffer is sized to the
		/// input because each input character writes at most one buffer character.
		/// </summary>
		private void Parse(string dn)
		{
			// An empty string parses to a DN with no RDNs. A string of spaces still fails, because
			// it never leaves LookForRdnAttrType.
			if (dn.Length == 0)
			{
				return;
			}

			char[] buffer = new char[dn.Length];
			int lastIndex, i = 0, idx = 0;
			char ch;
			string attrType = string.Empty;
			string val;
			int hexDigitsBeforeComma = 0;
			int trailingSpaces = 0;
			Rdn rdn = new Rdn();

			ParserState state = ParserState.LookForRdnAttrType;
			lastIndex = dn.Length - 1;

			for (; i <= lastIndex; ++i)
			{
				ch = dn[i];
				switch (state)
				{
					case ParserState.LookForRdnAttrType:
						{
							// Stopping at lastIndex keeps dn[++i] in range.
							while (ch == ' ' && i < lastIndex)
							{
								ch = dn[++i];
							}
							if (IsAlpha(ch))
							{
								// Only all-lower or all-upper "oid." counts as the prefix. The
								// prefix is not kept in attrType, so only the digits after it form
								// the type.
								if (dn.Substring(i).StartsWith("oid.", StringComparison.Ordinal) || dn.Substring(i).StartsWith("OID.", StringComparison.Ordinal))
								{
									i += 4; // strlen("oid.")
									if (i > lastIndex)
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
											);
									}
									ch = dn[i];
									// A digit must follow the prefix. The end of the string or any
									// other character is rejected.
									if (IsDigit(ch))
									{
										--i; // step back
										state = ParserState.OidAttrType;
									}
									else
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
											);
									}
								}
								else
								{
									buffer[idx++] = ch;
									state = ParserState.AlphaAttrType;
								}
							}
							else if (IsDigit(ch))
							{
								// Stepping back lets the loop's ++i land on this digit again, so
								// OidAttrType reads it.
								--i; // step back
								state = ParserState.OidAttrType;
							}
							else if (char.GetUnicodeCategory(ch) !=
								UnicodeCategory.SpaceSeparator)
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}
							break;
						}
					case ParserState.AlphaAttrType:
						{
							// The first character was already checked to be a letter. Later
							// characters may be letters, digits or '-', and case is kept.
							if (IsAlpha(ch) || IsDigit(ch) || ch == '-')
							{
								buffer[idx++] = ch;
							}
							else
							{
								// Spaces are allowed between the type and '='. Anything else ends
								// the DN as invalid.
								while (ch == ' ' && i < lastIndex)
								{
									ch = dn[++i];
								}
								if (ch == '=')
								{
									attrType = new string(buffer, 0, idx);
									idx = 0;
									state = ParserState.LookForRdnValue;
								}
								else
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
							}
							break;
						}
					case ParserState.OidAttrType:
						{
							if (!IsDigit(ch))
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}

							bool isZerosOID = (ch == '0'); // OIDs that starts with several 
                            // zeros should be parsed in a special way 

							buffer[idx++] = ch;
							++i; // peek next char
							if (i > lastIndex)
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}

							ch = dn[i];

							// A component that starts with '0' is rejected when a digit or '.'
							// follows it.
							if (IsDigit(ch) && isZerosOID || ch == '.' && isZerosOID)
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}

							// The scan stops at lastIndex, so the peek below never reads past the
							// end.
							while (IsDigit(ch) && i < lastIndex)
							{
								buffer[idx++] = ch;
								ch = dn[++i];
							}

							// The break keeps the state at OidAttrType, so the next pass must
							// start a new component with a digit. "1..2=x" and "1.=x" are
							// therefore rejected.
							if (ch == '.')
							{
								buffer[idx++] = ch;
								break;
							}
							else if (ch == ' ')
							{
								while (ch == ' ' && i < lastIndex)
								{
									ch = dn[++i];
								}
							}
							if (ch == '=')
							{
								attrType = new string(buffer, 0, idx);
								idx = 0;
								state = ParserState.LookForRdnValue;
							}
							else
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}
							break;
						}
					case ParserState.LookForRdnValue:
						{
							// Spaces after '=' are skipped. If only spaces follow '=', the value
							// is missing and the DN is rejected.
							while (ch == ' ')
							{
								if (i < lastIndex)
								{
									ch = dn[++i];
								}
								else
								{
									// special case for '='-sign is last char
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
							}
							// The opening quote is not stored.
							if (ch == '"')
							{
								state = ParserState.QuotedRdnValue;
							}
							else if (ch == '#')
							{
								// The '#' is kept, so the value is stored as the raw "#hex" text
								// and not decoded to bytes.
								hexDigitsBeforeComma = 0;
								buffer[idx++] = ch;
								state = ParserState.HexRdnValue;
							}
							else
							{
								// Stepping back lets UnquotedRdnValue handle the first value
								// character itself.
								--i; // step back
								state = ParserState.UnquotedRdnValue;
							}
							break;
						}
					case ParserState.UnquotedRdnValue:
						{
							// Each \XX pair becomes one char in the range 0-255. No multi-byte
							// decoding is done, so "\C3\A9" yields the two chars U+00C3 and
							// U+00A9.
							if (ch == '\\')
							{
								if (i >= lastIndex)
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
								++i; // peek
								ch = dn[i];
								if (IsHexDigit(ch))
								{
									if (i >= lastIndex)
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn));
									}
									++i; // peek
									char ch2 = dn[i];
									if (IsHexDigit(ch2))
									{
										buffer[idx++] = HexToChar(ch, ch2);
										trailingSpaces = 0;
										continue;
									}
									else
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
											);
									}
								}
								else if (NeedsEscape(ch) || ch == '#' || ch == '=' || ch == ' ')
								{
									buffer[idx++] = ch;
									trailingSpaces = 0;
								}
								else if (ch == '\n')
								{
									buffer[idx++] = ch;
									trailingSpaces = 0;
								}
								else
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
							}
							else if (ch == ' ')
							{
								// Spaces are counted so they can be cut when the value ends. Any
								// later non-space resets the count, so "a b  " becomes "a b".
								++trailingSpaces; // trailing spaces don't count
								buffer[idx++] = ch;
							}
							else if (ch == ',' || ch == ';' || ch == '+')
							{
								string attrValue = new string(buffer, 0, idx - trailingSpaces);
								// An empty unquoted value such as "cn=,dc=x" is invalid. An empty
								// quoted value is accepted.
								if (attrValue.Length == 0)
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
								try
								{
									rdn.AddPart(attrType, attrValue);
								}
								catch (ArgumentException)
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
								// '+' keeps the RDN open for another type=value part. Both ',' and
								// ';' close it.
								if (ch != '+')
								{
									rdns.Add(rdn);
									rdn = new Rdn();
								}
								trailingSpaces = 0;
								idx = 0;
								state = ParserState.LookForRdnAttrType;
							}
							else
							{
								// Unescaped separators, quotes, angle brackets and backslashes are
								// rejected inside an unquoted value. '=' and '#' are accepted
								// after the first character.
								if (NeedsEscape(ch))
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								trailingSpaces = 0;
								buffer[idx++] = ch;
							}
							break;
						}
					case ParserState.QuotedRdnValue:
						{
							// After the closing quote, spaces are skipped, and then a separator or
							// the end of the input is expected.
							if (ch == '"')
							{
								if (i < lastIndex)
								{
									ch = dn[++i];
								}
								while (ch == ' ' && i < lastIndex)
								{
									ch = dn[++i];
								}
								if (ch == ',' || ch == ';' || ch == '+')
								{
									string attrValue = new string(buffer, 0, idx);
									try
									{
										rdn.AddPart(attrType, attrValue);
									}
									catch (ArgumentException)
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
											);
									}
									if (ch != '+')
									{
										rdns.Add(rdn);
										rdn = new Rdn();
									}
									trailingSpaces = 0;
									idx = 0;
									state = ParserState.LookForRdnAttrType;
								}
								else if (i == lastIndex)
								{
									// ok
								}
								else
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
							}
							else if (ch == '\\')
							{
								if (i >= lastIndex)
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
								ch = dn[++i];
								// Escapes work as in unquoted values, but an escaped newline is
								// rejected.
								if (IsHexDigit(ch))
								{
									if (i >= lastIndex)
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
											);
									}
									char ch2 = dn[++i];
									if (IsHexDigit(ch2))
									{
										buffer[idx++] = HexToChar(ch, ch2);
										trailingSpaces = 0;
									}
									else
									{
										throw new InvalidDNException(
											ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
											);
									}
								}
								else if (NeedsEscape(ch) || ch == '#' || ch == '=' || ch == ' ')
								{
									buffer[idx++] = ch;
									trailingSpaces = 0;
								}
								else
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
							}
							else
							{
								// Inside quotes every other character is literal, including ',',
								// '+' and spaces. No trailing trim applies.
								buffer[idx++] = ch;
							}
							break;
						}
					case ParserState.HexRdnValue:
						{
							if (IsHexDigit(ch) && i <= lastIndex)
							{
								buffer[idx++] = ch;
								++hexDigitsBeforeComma;
								continue;
							}

							// A hex value needs a non-zero, even digit count: "#04" is accepted,
							// while "#" and "#0" are not.
							if (hexDigitsBeforeComma % 2 != 0 || hexDigitsBeforeComma == 0)
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}

							while (ch == ' ' && i < lastIndex)
							{
								ch = dn[++i];
							}
							if (ch == ',' || ch == ';' || ch == '+' || i == lastIndex)
							{
								string attrValue = new string(buffer, 0, idx);
								try
								{
									rdn.AddPart(attrType, attrValue);
								}
								catch (ArgumentException)
								{
									throw new InvalidDNException(
										ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
										);
								}
								if (ch != '+')
								{
									rdns.Add(rdn);
									rdn = new Rdn();
								}
								idx = 0;
								state = ParserState.LookForRdnAttrType;
							}
							else
							{
								throw new InvalidDNException(
									ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
									);
							}
							break;
						}
				}
			}
			// A value still open at the end is stored here. Any other final state, such as after a
			// trailing "cn=a,", is invalid.
			if (state == ParserState.UnquotedRdnValue || state == ParserState.QuotedRdnValue
			    || (state == ParserState.HexRdnValue && hexDigitsBeforeComma % 2 == 0 && hexDigitsBeforeComma != 0))
			{
				// trailingSpaces is non-zero only for unquoted values, so quoted and hex values
				// are not trimmed.
				string attrValue = new string(buffer, 0, idx - trailingSpaces);
				if (state == ParserState.UnquotedRdnValue && attrValue.Length == 0)
				{
					throw new InvalidDNException(
						ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
						);
				}
				try
				{
					rdn.AddPart(attrType, attrValue);
				}
				catch (ArgumentException)
				{
					throw new InvalidDNException(
						ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
						);
				}
				rdns.Add(rdn);
			}
			else
			{
				throw new InvalidDNException(
					ExceptionHelper.FormatMessage(Rs.ErrorInvalidDnTemplate, dn)
					);
			}
		}

		/// <summary>
		/// Only ASCII A-Z and a-z count, so non-ASCII letters cannot start an attribute type.
		/// </summary>
		private static bool IsAlpha(char ch)
		{
			return (ch < '[' && ch > '@' || ch < '{' && ch > '`');
		}

		private static bool IsDigit(char ch)
		{
			return ch < ':' && ch > '/';
		}

		/// <summary>
		/// ASCII 0-9, A-F and a-f only.
		/// </summary>
		private static bool IsHexDigit(char ch)
		{
			return ch < ':' && ch > '/' || ch < 'G' && ch > '@' || ch < 'g' && ch > '`';
		}

		/// <summary>
		/// These seven characters must be escaped in unquoted values, and they are accepted after a
		/// backslash.
		/// </summary>
		private static bool NeedsEscape(char ch)
		{
			if (ch == ',' || ch == '+' || ch == '\"' || ch == ';' || ch == '<' || ch == '>' || ch == '\\')
				return true;
			return false;
		}

		/// <summary>
		/// High digit times 16 plus low digit, so ('4','1') gives 65, 'A', and ('f','F') gives 255.
		/// The result always lies in 0-255.
		/// </summary>
		private static char HexToChar(char hex1, char hex0)
		{
			int result;
			if (hex1 < ':' && hex1 > '/')
			{
				result = (int)hex1 - (int)'0';
				result *= 16;
			}
			else if (hex1 < 'G' && hex1 > '@')
			{
				result = (int)hex1 - (int)'A' + 10;
				result *= 16;
			}
			else if (hex1 < 'g' && hex1 > '`')
			{
				result = (int)hex1 - 'a' + 10;
				result *= 16;
			}
			else
			{
				throw new ArgumentException(Rs.ErrorSymbolNotHexDigit);
			}

			if (hex0 < ':' && hex0 > '/')
			{
				result += (int)hex0 - (int)'0';
			}
			else if (hex0 < 'G' && hex0 > '@')
			{
				result += (int)hex0 - (int)'A' + 10;
			}
			else if (hex0 < 'g' && hex0 > '`')
			{
				result += (int)hex0 - 'a' + 10;
			}
			else
			{
				throw new ArgumentException(Rs.ErrorSymbolNotHexDigit);
			}
			return (char)result;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this Distinguished Name.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this Distinguished Name.
		/// </returns>
		public override string ToString()
		{
			return ToString(EscapeAttributeValueOptions.None);
		}

		private enum ParserState
		{
			LookForRdnAttrType = 1,
			AlphaAttrType,
			OidAttrType,
			LookForRdnValue,
			QuotedRdnValue,
			HexRdnValue,
			UnquotedRdnValue
		};

		/// <summary>
		/// Determines if two objects have the same distinguished name.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>True if objects are equal, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			DN other = obj as DN;
			if (other == null)
				return false;
			if (this == other)
				return true;
			IList<Rdn> otherRdns = other.rdns;
			// RDNs are compared position by position, so the same RDNs in a different order are
			// not equal.
			if (rdns.Count != otherRdns.Count)
				return false;
			for (int i = 0; i < rdns.Count; ++i)
			{
				if (!rdns[i].Equals(otherRdns[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns a hash code for this Distinguished Name.
		/// </summary>
		/// <returns>A hash code for this Distinguished Name.</returns>
		public override int GetHashCode()
		{
			// XOR makes the hash independent of RDN order. Equal DNs still hash alike, because
			// Equals compares position by position. An empty DN hashes to the seed.
			int hash = unchecked((int)0xF26B65D4);
			for (int i = 0;  i < rdns.Count; ++i)
			{
				hash ^= rdns[i].GetHashCode();
			}
			return hash;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this Distinguished Name.
		/// </summary>
		/// <param name="escapeValueOptions">How to escape attribute values.</param>
		/// <returns>
		/// A <see cref="System.String"/> that represents this Distinguished Name.
		/// </returns>
		public string ToString(EscapeAttributeValueOptions escapeValueOptions)
		{
			if (rdns.Count < 1)
			{
				// An empty DN prints as "", which Parse reads back as an empty DN.
				return string.Empty;
			}

			StringBuilder ret = new StringBuilder(128);

			for (int index = 0; index < rdns.Count; ++index)
			{
				if (index != 0)
				{
					// RDNs are joined leaf first with a bare comma.
					ret.Append(',');
				}

				ret.Append(rdns[index].ToString(false, escapeValueOptions));
			}
			return ret.ToString();
		}

		/// <summary>
		/// Splits the Distinguished Name into multiple components.
		/// </summary>
		/// <param name="noTypes">True means that the result does not include types.</param>
		/// <returns>An array of rdn strings.</returns>
		public string[] Explode(bool noTypes)
		{
			// One string per RDN, leaf first. An empty DN gives an empty array.
			string[] ret = new string[rdns.Count];

			for (int i = 0; i < rdns.Count; i++)
			{
				ret[i] = rdns[i].ToString(noTypes);
			}
			return ret;
		}

		/// <summary>
		/// Normalizes a Distinguished Name.
		/// </summary>
		/// <param name="dn">Distinguished name.</param>
		/// <returns>Normalized Distinguished Name.</returns>
		public static string Normalize(string dn)
		{
			// Throws ArgumentNullException for null and InvalidDNException for input Parse
			// rejects.
			return new DN(dn).ToString();
		}

		/// <summary>
		/// Explodes a Distinguished Name.
		/// </summary>
		/// <param name="dn">Distinguished name.</param>
		/// <param name="noTypes">True means that the result does not include types.</param>
		/// <returns>An array of rdn strings.</returns>
		public static string[] Explode (string dn, bool noTypes)
		{
			DN dnObject = new DN(dn);
			return dnObject.Explode(noTypes);
		}

		/// <summary>
		/// Construct a DN from a attribute type and multiple values.
		/// </summary>
		/// <param name="attributeType">The attribute type.</param>
		/// <param name="attributeValues">Array of attribute values.</param>
		/// <returns>A DN with the attribute type and values.</returns>
		public static string Concat(string attributeType, string[] attributeValues)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValues, "attributeValues");

			string[] rdnArray = new string[attributeValues.Length];
			for (int i = 0; i < attributeValues.Length; i++)
			{
				// Values are joined as given, without escaping, so a value holding ',' or '+'
				// changes the structure. Concat("dc", {"example","com"}) gives
				// "dc=example,dc=com".
				rdnArray[i] = attributeType + "=" + attributeValues[i];
			}
			return string.Join(",", rdnArray);
		}

		/// <summary>
		/// Construct a DN from multiple attribute types and values.
		/// </summary>
		/// <param name="attributeTypes">Array of attribute types.</param>
		/// <param name="attributeValues">Array of attribute values.</param>
		/// <returns>A DN with the attribute types and values.</returns>
		public static string Concat(string[] attributeTypes, string[] attributeValues)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeTypes, "attributeTypes");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValues, "attributeValues");

			if (attributeTypes.Length != attributeValues.Length)
			{
				throw new ArgumentException(Rs.ErrorInputArraysValuesCountMismatch);
			}

			string[] rdnArray = new string[attributeValues.Length];
			for (int i = 0; i < attributeValues.Length; i++)
			{
				rdnArray[i] = attributeTypes[i] + "=" + attributeValues[i];
			}
			return string.Join(",", rdnArray);
		}

		/// <summary>
		/// Checks is a string is a valid DN format.
		/// </summary>
		/// <param name="dn">Distinguished name.</param>
		/// <returns>True if string is valid DN.</returns>
		public static bool IsValid(string dn)
		{
			DN dnObject = null;
			try
			{
				// Null raises ArgumentNullException, which is an ArgumentException, so
				// IsValid(null) is false. IsValid("") is true.
				dnObject = new DN(dn);
			}
			catch (InvalidDNException)
			{
			}
			catch(ArgumentException)
			{
			}
			catch(FormatException)
			{
			}

			return (dnObject != null);
		}

		/// <summary>
		/// Checks if a string is in a special part format, including GUIDs and SIDs.
		/// </summary>
		/// <param name="dn">Distinguished name.</param>
		/// <returns>True if this is a special DN.</returns>
		public static bool IsSpecial(string dn)
		{
			// Only the prefix is checked, ignoring case, and the rest is not validated. Such
			// strings start with '<', which Parse rejects, so test this before parsing.
			return !string.IsNullOrEmpty(dn) &&
				(dn.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase)
				|| dn.StartsWith("<SID=", StringComparison.OrdinalIgnoreCase));  
		}
 
		/// <summary>
		/// Compares two DNs for equality.
		/// </summary>
		/// <param name="x">First DN.</param>
		/// <param name="y">Seconds DN.</param>
		/// <returns>True if DNs are equal.</returns>
		public static bool AreEqual(string x, string y)
		{
			// Invalid or null input throws; it does not return false.
			DN dn1 = new DN(x);
			DN dn2 = new DN(y);

			return dn1.Equals(dn2);
		}

		/// <summary>
		/// Determines if this DN is a descendant of the specified DN.
		/// </summary>
		/// <param name="containerDN">The DN of the container to test.</param>
		/// <returns>True if this DN is a descendant of the specified DN, false otherwise.</returns>
		/// <remarks>If "cn=bar,ou=foo,o=bbb,c=aaa".IsDescendantOf("ou=foo,o=bbb,c=aaa") returns true.
		/// If "cn=bar,ou=foo,o=bbb,c=aaa".IsDescendantOf("CN=Accounts,DC=mydomain,DC=com") returns false.
		/// </remarks>
		public bool IsDescendantOf(DN containerDN)
		{
			if (containerDN == null)
				throw new ArgumentNullException("containerDN");

			int n = rdns.Count; // the length of 'this' DN
			int m = containerDN.rdns.Count; // the length of 'containerDN' DN
		  
			// The test is strict: a DN is not its own descendant. An empty container contains
			// every non-empty DN.
			if (m >= n)
				return false;

			if (m == 0)
				return true;

			// Comparison starts at the top (the list ends) and moves toward the leaf. The loop
			// returns once all m container RDNs have matched, so no index goes out of range.
			for (int i = 1; rdns[n - i].Equals(containerDN.rdns[m - i]); ++i)
			{
				if (m == i)  // it means that 'containerDN' was fully compared with 'this'
					return true;
			}

			return false;
		}

		/// <summary>
		/// Inserts an Rdn to the front of the DN (to the beginning).
		/// </summary>
		/// <param name="rdn">The Rdn to add.</param>
		public void AddLeaf(Rdn rdn)
		{
			if (rdn == null)
				throw new ArgumentNullException("rdn");
			
			rdns.Insert(0, new Rdn(rdn));
		}

		/// <summary>
		/// Inserts DN to the beginning of a current DN.
		/// </summary>
		/// <param name="dn">DN to insert.</param>
		public void AddLeaf(DN dn)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			
			// Walking backwards while inserting at 0 keeps the original order: adding "cn=a,ou=b"
			// to "dc=c" gives "cn=a,ou=b,dc=c".
			for (int i = dn.Rdns.Count - 1; i >= 0; --i)
			{
				rdns.Insert(0, new Rdn(dn.Rdns[i]));
					// since 'other.rdns[i]' was taken from a sorted list, then 
					// we can add result items directly, without 'AddLeaf' check
			}
		}

		/// <summary>
		/// Inserts DN to the beginning of a current DN.
		/// </summary>
		/// <param name="dnToAdd">DN string to insert.</param>
		public void AddLeaf(string dnToAdd)
		{
			DN dn = new DN(dnToAdd);
			for (int i = dn.Rdns.Count - 1; i >= 0; --i)
			{
				// These RDNs belong only to the temporary DN, so they are moved in without
				// copying.
				rdns.Insert(0, dn.Rdns[i]);
			}
		}

		/// <summary>
		/// Adds Rdn to the end of a current DN, giving it a higher priority.
		/// </summary>
		/// <param name="rdn">RDN to add.</param>
		public void AddParent(Rdn rdn)
		{
			// The given instance itself is stored, unlike AddLeaf(Rdn), so later changes to it
			// show in this DN.
			rdns.Add(rdn);
		}

		/// <summary>
		/// Adds DN to the end of a current DN, giving it a higher priority.
		/// </summary>
		/// <param name="dn">DN to insert.</param>
		public void AddParent(DN dn)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			
			rdns.Capacity = rdns.Count + dn.Rdns.Count;
			for (int i = 0; i < dn.Rdns.Count; i++)
			{
				// use tricky cloning to make sure that rdn pairs in values are in lowercase
				Rdn rdn = new Rdn(dn.Rdns[i]);
				rdns.Add(rdn);
					// since 'dn.Rdns[i]' was taken from a sorted list, then 
					// we can add result items directly, without 'AddLeaf' check
			}
		}

		/// <summary>
		/// Adds DN to the end of a current DN, giving it a higher priority.
		/// </summary>
		/// <param name="dnToAdd">DN string to insert.</param>
		public void AddParent(string dnToAdd)
		{
			DN dn = new DN(dnToAdd);
			rdns.Capacity = rdns.Count + dn.Rdns.Count;
			for (int i = 0; i < dn.Rdns.Count; i++)
			{
				rdns.Add(dn.Rdns[i]);
			}
		}

		/// <summary>
		/// Compares the current DN with another DN.
		/// </summary>
		/// <param name="other">A DN to compare with this instance.</param>
		/// <returns>One of the values shown in the table.</returns>
		/// <remarks>
		/// <list type="table">
		/// <listheader>
		/// <description>Return value.</description>
		/// <description>Description.</description></listheader>
		/// <item>
		/// <description>
		/// Less than 0
		/// </description>
		/// <description>
		/// This instance is less than strB.
		/// </description>
		/// </item>
		/// <item>
		/// <description>
		/// 0
		/// </description>
		/// <description>
		/// This instance is equal to strB.
		/// </description>
		/// </item>
		/// <item>
		/// <description>
		/// Greater than 0
		/// </description>
		/// <description>
		/// This instance is greater than strB, or strB is null.
		/// </description>
		/// </item>
		/// </list>
		/// </remarks>
		public int CompareTo(DN other)
		{
			if (other == null)
				return 1;

			// Fewer RDNs always sorts first, whatever the content. Same-length DNs are compared
			// from the top RDN down, so entries under the same parents sort together.
			if (rdns.Count > other.Rdns.Count)
				return 1;
			if (rdns.Count < other.Rdns.Count)
				return -1;

			for (int i = rdns.Count - 1; i >= 0; i--)
			{
				int comparison = rdns[i].CompareTo(other.Rdns[i]);
				if (comparison != 0)
					return comparison;
			}
			return 0;
		}
	}
}
