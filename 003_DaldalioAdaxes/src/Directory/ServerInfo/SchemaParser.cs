/*
 * Turns one RFC 4512 schema definition string into a SchemaParserItem in two passes. Tokenize
 * splits the text into parenthesis, '$', quoted-string and bare-word tokens, each carrying its
 * character offset. Parse then walks that list through a single position index that Next, Expect,
 * ReadOne and ReadList advance by ref, so they must be called in the grammar's order. Malformed
 * text raises SchemaParseException with the offset of the offending token, or with the
 * definition's length when the tokens run out early.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Parses the schema definitions of a subschema entry ('attributeTypes', 'objectClasses',
	/// 'ditContentRules', ...), written in the syntax of RFC 4512, section 4.1.
	/// </summary>
	internal static class SchemaParser
	{
		/// <summary>
		/// Parses one definition, e.g. "( 2.5.4.3 NAME 'cn' SUP name )". Quoted and unquoted OIDs
		/// are both accepted (Active Directory quotes syntax OIDs), and a length bound after a
		/// syntax OID ("{64}") is dropped.
		/// </summary>
		/// <exception cref="SchemaParseException">The text is not a well-formed definition.</exception>
		public static SchemaParserItem Parse(string definition)
		{
			if (definition == null)
			{
				throw new ArgumentNullException("definition");
			}

			List<Token> tokens = Tokenize(definition);
			int position = 0;
			Expect(tokens, ref position, "(", definition);

			SchemaParserItem item = new SchemaParserItem();
			// The first value after "(" is the OID, or the rule id; it may be quoted because
			// ReadOne accepts either kind of token.
			item.id = ReadOne(tokens, ref position, definition);

			while (true)
			{
				Token token = Next(tokens, ref position, definition);
				// Only a bare ")" ends the definition; a quoted ")" is an ordinary value. If no
				// ")" comes, Next throws at the end offset.
				if (!token.Quoted && token.Text == ")")
				{
					break;
				}
				// A keyword must be a bare word, so a quoted string where a keyword belongs is an
				// error.
				if (token.Quoted)
				{
					throw CreateException(definition, token.Offset);
				}

				string keyword = token.Text;
				// Keywords match case-insensitively. A repeated keyword replaces the earlier value
				// rather than adding to it.
				switch (keyword.ToUpperInvariant())
				{
					case "NAME":
						item.names = ReadList(tokens, ref position, definition);
						break;
					case "DESC":
						item.description = ReadOne(tokens, ref position, definition);
						break;
					case "OBSOLETE":
						item.obsolete = true;
						break;
					case "SUP":
						item.superiors = ReadList(tokens, ref position, definition);
						// "SUP ( top $ person )" gives superiors {top, person} and superior "top";
						// "SUP ( )" gives an empty array and a null superior.
						item.superior = item.superiors.Length > 0 ? item.superiors[0] : null;
						break;
					case "EQUALITY":
						item.equality = ReadOne(tokens, ref position, definition);
						break;
					case "ORDERING":
						item.ordering = ReadOne(tokens, ref position, definition);
						break;
					case "SUBSTR":
						item.substring = ReadOne(tokens, ref position, definition);
						break;
					case "SYNTAX":
						// For example, '1.2.3{64}' becomes "1.2.3".
						item.syntax = StripLengthBound(ReadOne(tokens, ref position, definition));
						break;
					case "SINGLE-VALUE":
						item.single = true;
						break;
					case "COLLECTIVE":
						item.collective = true;
						break;
					case "NO-USER-MODIFICATION":
						item.userModifiable = false;
						break;
					case "USAGE":
						// The offset is taken before ReadOne consumes the token, so an unknown
						// usage word is reported at its own position. If no token is left, ReadOne
						// throws at the end instead.
						int usageOffset = position < tokens.Count ? tokens[position].Offset : definition.Length;
						item.usage = ParseUsage(ReadOne(tokens, ref position, definition), usageOffset, definition);
						break;
					case "ABSTRACT":
						item.kind = ObjectClassKind.Abstract;
						break;
					case "STRUCTURAL":
						item.kind = ObjectClassKind.Structural;
						break;
					case "AUXILIARY":
						item.kind = ObjectClassKind.Auxiliary;
						break;
					case "MUST":
						item.required = ReadList(tokens, ref position, definition);
						break;
					case "MAY":
						item.optional = ReadList(tokens, ref position, definition);
						break;
					case "AUX":
						item.auxiliary = ReadList(tokens, ref position, definition);
						break;
					case "NOT":
						item.precluded = ReadList(tokens, ref position, definition);
						break;
					case "APPLIES":
						item.applies = ReadList(tokens, ref position, definition);
						break;
					case "OC":
						item.objectClass = ReadOne(tokens, ref position, definition);
						break;
					case "FORM":
						item.nameForm = ReadOne(tokens, ref position, definition);
						break;
					default:
						// Any other keyword is rejected unless it starts with "X-". Extensions are
						// appended, so repeated X- keywords accumulate, unlike the fields above.
						if (!keyword.StartsWith("X-", StringComparison.OrdinalIgnoreCase))
						{
							throw CreateException(definition, token.Offset);
						}
						item.AddExtension(new LdapSchemaExtension(keyword, ReadList(tokens, ref position, definition)));
						break;
				}
			}

			// Tokens after the closing ")" make the text invalid; the error points at the first of
			// them.
			if (position != tokens.Count)
			{
				throw CreateException(definition, tokens[position].Offset);
			}

			return item;
		}

		/// <summary>
		/// Quoted tells a quoted "(" or "$" apart from punctuation. Offset is the index in the
		/// definition where the token starts, which for a quoted string is its opening quote.
		/// </summary>
		private struct Token
		{
			public Token(string text, bool quoted, int offset)
			{
				Text = text;
				Quoted = quoted;
				Offset = offset;
			}

			public string Text { get; }

			public bool Quoted { get; }

			public int Offset { get; }
		}

		private static List<Token> Tokenize(string definition)
		{
			List<Token> tokens = new List<Token>();
			int i = 0;
			while (i < definition.Length)
			{
				char c = definition[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '(' || c == ')' || c == '$')
				{
					// Punctuation forms a one-character token even without spaces around it, so
					// "(cn" yields "(" and "cn".
					tokens.Add(new Token(c.ToString(), false, i));
					i++;
				}
				else if (c == '\'')
				{
					int start = i;
					// A quoted string ends at the next quote, because an inner quote can only
					// appear escaped. An unterminated string throws at the opening quote.
					int end = definition.IndexOf('\'', i + 1);
					if (end < 0)
					{
						throw CreateException(definition, start);
					}
					tokens.Add(new Token(UnescapeQuoted(definition.Substring(i + 1, end - i - 1)), true, start));
					i = end + 1;
				}
				else
				{
					int start = i;
					// A bare word stops at whitespace, punctuation or a quote, so "a'b'" yields
					// the bare "a" and then the quoted "b".
					while (i < definition.Length && !char.IsWhiteSpace(definition[i]) &&
						definition[i] != '(' && definition[i] != ')' && definition[i] != '$' && definition[i] != '\'')
					{
						i++;
					}
					tokens.Add(new Token(definition.Substring(start, i - start), false, start));
				}
			}
			return tokens;
		}

		/// <summary>
		/// Inside a quoted string, "\27" stands for a quote and "\5C" (either case) for a backslash.
		/// </summary>
		private static string UnescapeQuoted(string value)
		{
			if (value.IndexOf('\\') < 0)
			{
				return value;
			}

			StringBuilder sb = new StringBuilder(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '\\' && i + 2 < value.Length)
				{
					string code = value.Substring(i + 1, 2);
					if (string.Equals(code, "27", StringComparison.Ordinal))
					{
						sb.Append('\'');
						i += 2;
						continue;
					}
					// A backslash followed by anything other than these two codes is copied
					// unchanged, e.g. "\41" stays as written.
					if (string.Equals(code, "5C", StringComparison.OrdinalIgnoreCase))
					{
						sb.Append('\\');
						i += 2;
						continue;
					}
				}
				sb.Append(value[i]);
			}
			return sb.ToString();
		}

		private static Token Next(List<Token> tokens, ref int position, string definition)
		{
			if (position >= tokens.Count)
			{
				throw CreateException(definition, definition.Length);
			}
			return tokens[position++];
		}

		private static void Expect(List<Token> tokens, ref int position, string text, string definition)
		{
			Token token = Next(tokens, ref position, definition);
			if (token.Quoted || token.Text != text)
			{
				throw CreateException(definition, token.Offset);
			}
		}

		/// <summary>
		/// Reads one value: a quoted string or a bare word (OID or descriptor).
		/// </summary>
		private static string ReadOne(List<Token> tokens, ref int position, string definition)
		{
			Token token = Next(tokens, ref position, definition);
			if (!token.Quoted && (token.Text == "(" || token.Text == ")" || token.Text == "$"))
			{
				throw CreateException(definition, token.Offset);
			}
			return token.Text;
		}

		/// <summary>
		/// Reads one value or a parenthesized list of values separated by spaces or '$'.
		/// </summary>
		private static string[] ReadList(List<Token> tokens, ref int position, string definition)
		{
			// This peeks without consuming. With no token left, the call falls through to ReadOne,
			// which throws.
			if (position < tokens.Count && !tokens[position].Quoted && tokens[position].Text == "(")
			{
				position++;
				List<string> values = new List<string>();
				while (true)
				{
					Token token = Next(tokens, ref position, definition);
					if (!token.Quoted && token.Text == ")")
					{
						break;
					}
					// Separators are skipped, so "( a $ b )", "( a b )" and "( a $ $ b )" all give
					// {a, b}, and "( )" gives an empty array.
					if (!token.Quoted && token.Text == "$")
					{
						continue;
					}
					// Nested lists are rejected.
					if (!token.Quoted && token.Text == "(")
					{
						throw CreateException(definition, token.Offset);
					}
					values.Add(token.Text);
				}
				return values.ToArray();
			}

			return new string[] { ReadOne(tokens, ref position, definition) };
		}

		private static string StripLengthBound(string oid)
		{
			// Everything from the first '{' on is dropped, and the bound itself is not checked.
			int brace = oid.IndexOf('{');
			return brace < 0 ? oid : oid.Substring(0, brace);
		}

		private static AttributeTypeUsage ParseUsage(string value, int offset, string definition)
		{
			// These are the four usage names of RFC 4512, matched case-insensitively.
			switch (value.ToUpperInvariant())
			{
				case "USERAPPLICATIONS":
					return AttributeTypeUsage.UserApplication;
				case "DIRECTORYOPERATION":
					return AttributeTypeUsage.DirectoryOperation;
				case "DISTRIBUTEDOPERATION":
					return AttributeTypeUsage.DistributedOperation;
				case "DSAOPERATION":
					return AttributeTypeUsage.DsaOperation;
				default:
					throw CreateException(definition, offset);
			}
		}

		private static SchemaParseException CreateException(string definition, int offset)
		{
			return new SchemaParseException(string.Format(
				CultureInfo.InvariantCulture,
				"The schema definition \"{0}\" is not well-formed at position {1}.",
				definition,
				offset));
		}
	}
}
