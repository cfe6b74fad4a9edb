using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Linq;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Contains static methods for some common data transformation and validation.
	/// </summary>
	public static partial class Transform
	{
		/// <summary>
		/// Converts an array of bytes into an equivalent string of hexadecimal digits.
		/// </summary>
		/// <param name="value">Source byte array.</param>
		/// <returns>A string of hexadecimal digits.</returns>
		/// <exception cref="System.ArgumentNullException">Argument <i>value</i> cannot be null.</exception>
		public static string ToHexString(byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			return ToHexString(value, 0, value.Length);
		}

		/// <summary>
		/// Converts an array of bytes into an equivalent string of hexadecimal digits.
		/// </summary>
		/// <param name="value">Source byte array.</param>
		/// <param name="offset">Offset within byte array.</param>
		/// <param name="count">Length of byte array section being converted to string.</param>
		/// <returns>Resulting hex string.</returns>
		/// <exception cref="System.ArgumentNullException">Argument <i>value</i> cannot be null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">Argument <i>offset</i> is negative.</exception>
		/// <exception cref="System.ArgumentException">
		/// <para>Argument <i>count</i> is greater than byte array length or is negative.</para>
		/// <para> - or - </para>
		/// <para>Sum of the arguments <i>count</i> and <i>offset</i> is greater than byte array length.</para>
		/// </exception>
		public static string ToHexString(byte[] value, int offset, int count)
		{
			return ToHexStringImpl(value, offset, count, false);
		}

		/// <summary>
		/// Converts an array of bytes into an equivalent formatted string of hexadecimal digits.
		/// Optionally constraints the result length.
		/// </summary>
		/// <param name="value">Source byte array.</param>
		/// <param name="count">Maximum resulting string length.</param>
		/// <returns>Hex string.</returns>
		/// <exception cref="System.ArgumentNullException">Argument <i>value</i> cannot be null.</exception>
		public static string ToFormattedHexString(byte[] value, int count)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			return ToHexStringImpl(value, 0, value.Length > count ? count : value.Length, true);
		}

		/// <summary>
		/// Converts hex digits string into an equivalent array of bytes.
		/// </summary>
		/// <param name="value">Source string.</param>
		/// <returns>Resulting byte array.</returns>
		public static byte[] FromHexString(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (value.Length % 2 != 0)
			{
				throw new ArgumentException(Strings.ErrorBadHexStringLenght);
			}

			byte[] result = new byte[value.Length / 2];

			for (int i = 0; i < result.Length; i++)
			{
				// The high nibble is shifted first, so "1F" gives 0x10 + 0x0F = 0x1F.
				byte b = (byte)(HexCharToByte(value[i * 2]) << 4);
				b += HexCharToByte(value[i * 2 + 1]);
				result[i] = b;
			}

			return result;
		}

		public static string ToRfc2254HexString(byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			return ToRfc2254HexString(value, 0, value.Length);
		}

		public static string ToRfc2254HexString(byte[] value, int offset, int count)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset", Strings.ErrorExpectedNonNegativeValue);
			}

			if (count < 0 || count > value.Length)
			{
				throw new ArgumentException(Strings.ErrorWrongElementsCount, "count");
			}

			// Written as a subtraction so that offset + count cannot overflow; count was already
			// checked to be within the array length.
			if (value.Length - count < offset)
			{
				throw new ArgumentException(Strings.ErrorWrongOffset);
			}

			StringBuilder buf = new StringBuilder();
			buf.Length = count * 3;

			for (int i = 0; i < count; i++)
			{
				byte b = value[offset + i];

				buf[i * 3] = '\\';
				buf[i * 3 + 1] = byteToHexXlat[(b >> 4) & 15];
				// Each byte becomes a backslash and two uppercase hex digits, so 0x2A gives "\2A"
				// and the builder is pre-sized to exactly count * 3 characters.
				buf[i * 3 + 2] = byteToHexXlat[b & 15];
			}

			return buf.ToString();
		}

		public static bool TryParseRfc2254HexString(string value, out byte[] byteValue)
		{
			byteValue = null;

			// Only a string made entirely of "\xx" groups parses; empty input or a length not
			// divisible by three fails before any byte is read.
			if (string.IsNullOrEmpty(value) || value.Length % 3 != 0)
			{
				return false;
			}

			byteValue = new byte[value.Length / 3];

			for (int i = 0; i < byteValue.Length; i++)
			{
				if (value[i * 3] != '\\' || !Uri.IsHexDigit(value[i * 3 + 1]) || !Uri.IsHexDigit(value[i * 3 + 2]))
				{
					return false;
				}

				// Both digits are known to be hex here, so HexCharToByte does not throw.
				byte b = (byte)(HexCharToByte(value[i * 3 + 1]) << 4);
				b += HexCharToByte(value[i * 3 + 2]);
				byteValue[i] = b;
			}

			return true;
		}

		/// <summary>
		/// Replaces all RFC2254 special characters with "\xx", where xx - hex code.
		/// </summary>
		public static string EscapeLdapFilterValue(string value)
		{
			return EscapeLdapFilterValue(value, EscapeLdapFilterOptions.None);
		}

		/// <summary>
		/// Replaces all RFC2254 special characters with "\xx", where xx - hex code
		/// </summary>
		/// <param name="skipAsterisk">When true, the asterisk character is not escaped</param>
		public static string EscapeLdapFilterValue(string value, bool skipAsterisk)
		{
			EscapeLdapFilterOptions options = EscapeLdapFilterOptions.None;
			if (skipAsterisk)
				options |= EscapeLdapFilterOptions.SkipAsterisk;
			return EscapeLdapFilterValue(value, options);
		}

		/// <summary>
		/// Replaces all RFC2254 special characters with "\xx", where xx - hex code.
		/// </summary>
		public static string EscapeLdapFilterValue(string value, EscapeLdapFilterOptions options)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			// Worst case is every byte escaped to three, so the buffer is three times the input
			// and the result is trimmed to the written length.
			byte[] escapedBytes = new byte[bytes.Length * 3];
			int i = 0;

			foreach (byte b in bytes)
			{
				bool needsEscaping;
				if ((options & EscapeLdapFilterOptions.SkipAsterisk) == EscapeLdapFilterOptions.SkipAsterisk
					&& b == 0x2A)
				{
					needsEscaping = false;
				}
				else if ((options & EscapeLdapFilterOptions.SkipBackSlash) == EscapeLdapFilterOptions.SkipBackSlash
					&& b == 0x5C)
				{
					needsEscaping = false;
				}
				else
				{
					// Escaping works on UTF-8 bytes, so multi-byte characters pass through
					// unchanged: no byte of a multi-byte sequence is below 0x80, while every
					// special byte is.
					needsEscaping = Array.IndexOf(rfc2254SpecialChars, b) >= 0;
				}
				if (needsEscaping)
				{
					escapedBytes[i++] = 0x5C;
					escapedBytes[i++] = (byte)byteToHexXlat[(b >> 4) & 15];
					escapedBytes[i++] = (byte)byteToHexXlat[b & 15];
				}
				else
				{
					escapedBytes[i++] = b;
				}
			}

			return Encoding.UTF8.GetString(escapedBytes, 0, i);
		}

		/// <summary>
		/// Replaces all RFC2254 escapes with their corresponding characters
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> cannot be null</exception>
		public static string UnescapeLdapFilterValue(string value, bool skipNullValues)
		{
			ExceptionHelper.ThrowIfNull(value, "value");

			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				// An escape needs two characters after the backslash; a trailing "\" or "\x" is
				// copied literally.
				if (ch == '\\' && i + 2 < value.Length)
				{
					char ch1 = value[i + 1];
					char ch2 = value[i + 2];
					string escapeCode = new string(new char[] { ch1, ch2 });

					string unescapedValue;
					if (rfc2254SpecialCharsMap.TryGetValue(escapeCode, out unescapedValue)
						&& !(escapeCode == "00" && skipNullValues))
					{
						builder.Append(unescapedValue);
						i += 2;
						continue;
					}
				}

				builder.Append(ch);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Parses a generalized time string.
		/// </summary>
		/// <param name="source">Generalized time string.</param>
		/// <returns>Retrieved <see cref="DateTime"/> value.</returns>
		/// <exception cref="System.ArgumentNullException">Argument <i>source</i> cannot be null.</exception>
		/// <exception cref="System.FormatException"><i>source</i> is not a valid generalized time string.</exception>
		public static DateTime ParseGeneralizedTime(string source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			DateTime date;

			if (!TryParseLdapTimeString(source, LdapDateTimeFormat.Generalized, out date))
			{
				throw new FormatException();
			}

			return date;
		}

		/// <summary>
		/// Parses a UTC time string.
		/// </summary>
		/// <param name="source">UTC time string.</param>
		/// <returns>Retrieved <see cref="DateTime"/> value.</returns>
		/// <exception cref="System.ArgumentNullException">Argument <i>source</i> cannot be null.</exception>
		/// <exception cref="System.FormatException"><i>source</i> is not a valid UTC time string.</exception>
		public static DateTime ParseUtcTime(string source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			DateTime date;

			if (!TryParseLdapTimeString(source, LdapDateTimeFormat.Utc, out date))
			{
				throw new FormatException();
			}

			return date;
		}

		/// <summary>
		/// Converts a <see cref="DateTime"/> value to a generalized time string.
		/// </summary>
		/// <param name="value"><see cref="DateTime"/> value to convert.</param>
		/// <returns>Resulting string.</returns>
		public static string ToGeneralizedTime(DateTime value)
		{
			// The value is formatted as is, without conversion to UTC, and the "Z" suffix is
			// appended regardless of its Kind.
			return value.ToString("yyyyMMddHHmmss.0Z", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a <see cref="DateTime"/> value to a UTC time string.
		/// </summary>
		/// <param name="value"><see cref="DateTime"/> value to convert.</param>
		/// <returns>Resulting string.</returns>
		public static string ToUtcTime(DateTime value)
		{
			return value.ToString("yyMMddHHmmss\\Z", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses a generalized time string.
		/// </summary>
		/// <param name="source">Generalized time string.</param>
		/// <param name="result">Retrieved <see cref="DateTime"/> value.</param>
		/// <returns><c>true</c> if method succeeded; <c>false</c> otherwise.</returns>
		public static bool TryParseGeneralizedTime(string source, out DateTime result)
		{
			return TryParseLdapTimeString(source, LdapDateTimeFormat.Generalized, out result);
		}

		/// <summary>
		/// Parses a UTC time string.
		/// </summary>
		/// <param name="source">UTC time string.</param>
		/// <param name="result">Retrieved <see cref="DateTime"/> value.</param>
		/// <returns><c>true</c> if method succeeded; <c>false</c> otherwise.</returns>
		public static bool TryParseUtcTime(string source, out DateTime result)
		{
			return TryParseLdapTimeString(source, LdapDateTimeFormat.Utc, out result);
		}

		/// <summary>
		/// Indicates whether the DN names a deleted object: one of its RDN values carries the
		/// deleted-object mark ("\nDEL:").
		/// </summary>
		public static bool IsDeletedObject(this DN dn)
		{
			if (dn == null)
			{
				throw new ArgumentNullException("dn");
			}

			return dn.Rdns.Any(rdn => rdn.Value != null
				&& rdn.Value.IndexOf(LdapConstants.DeletedObjectRdnValueSuffix, StringComparison.Ordinal) >= 0);
		}

		/// <summary>
		/// Extracts the domain name from the trailing DC components of a DN.
		/// </summary>
		public static string ExtractDomainNameFromDN(this DN dn)
		{
			if (dn == null)
			{
				throw new ArgumentNullException("dn");
			}

			StringBuilder builder = new StringBuilder();

			// iterate from the end; DN is "DC=company,DC=com"; domain name is "company.com"
			for (int i = dn.Rdns.Count - 1; i >= 0; i--)
			{
				if (!string.Equals(dn.Rdns[i].Type, "dc", StringComparison.OrdinalIgnoreCase))
				{
					break;
				}

				builder.Insert(0, dn.Rdns[i].Value + ".");
			}

			// Each value was appended with a trailing dot, which is cut here; no DC components
			// gives an empty string.
			return builder.Length <= 0
				? string.Empty
				: builder.ToString(0, builder.Length - 1);
		}

		public static string RemoveNonReadableSuffixFromRdn(string rdn)
		{
			return RemoveNonReadableSuffix(rdn, "\\0A", rdnNonReadableSuffixes);
		}

		public static string RemoveNonReadableSuffixFromRdnValue(string rdnValue)
		{
			return RemoveNonReadableSuffix(rdnValue, "\n", rdnValueNonReadableSuffixes);
		}

		public static string CreateDefaultNamingContext(string domainName)
		{
			string[] arr = domainName.Split('.');

			return DN.Concat("dc".ToUpperInvariant(), arr);
		}

		public static int CreateRgbColorValue(byte red, byte green, byte blue)
		{
			// Packs the channels as 0xRRGGBB; e.g. (1, 2, 3) gives 0x010203.
			return (red << 16) | (green << 8) | blue;
		}

		#region Private members
		internal static DateTime MinDATE = new DateTime(1899, 12, 30, 0, 0, 0);

		private static readonly char[] byteToHexXlat = new char[] {
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
		};

		private static readonly byte[] rfc2254SpecialChars = new byte[]
			{ (byte)0x2A, (byte)0x28, (byte)0x29, (byte)0x5C, (byte)0x00, (byte)0x20 };

		private static readonly Dictionary<string, string> rfc2254SpecialCharsMap
			= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "2a", "*" },
			{ "28", "(" },
			{ "29", ")" },
			{ "5c", @"\" },
			{ "00", Encoding.UTF8.GetString(new byte[]{0}) },
			{ "20", " " },
		};

		private enum LdapDateTimeFormat
		{
			Utc,
			Generalized
		}

		private static readonly int[] ceiling =
		{
			100, 100, 12, 31, 24, 60, 60, 24, 60
		};

		private static readonly int[][] monthDays =
		{
			new[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 },
			new[] { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 },
		};

		private static readonly string[] rdnValueNonReadableSuffixes = new string[]
		{
			"\nUID:",
			"\nDEL:",
			"\nCNF:"
		};

		//expecting in the string representation (not raw)
		private static readonly string[] rdnNonReadableSuffixes = new string[]
		{
			@"\0AUID:",
			@"\0ADEL:",
			@"\0ACNF:"
		};

		private static byte HexCharToByte(char c)
		{
			if (c >= '0' && c <= '9')
			{
				return (byte)(c - '0');
			}

			if (c >= 'A' && c <= 'F')
			{
				return (byte)(c - 'A' + 10);
			}

			if (c >= 'a' && c <= 'f')
			{
				return (byte)(c - 'a' + 10);
			}

			throw new ArgumentException(Strings.ErrorSymbolNotHexDigit);
		}

		private static string ToHexStringImpl(byte[] value, int offset, int count, bool formattedString)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset", Strings.ErrorExpectedNonNegativeValue);
			}

			if (count < 0 || count > value.Length)
			{
				throw new ArgumentException(Strings.ErrorWrongElementsCount, "count");
			}

			if (value.Length - count < offset)
			{
				throw new ArgumentException(Strings.ErrorWrongOffset);
			}

			StringBuilder buf = new StringBuilder();

			int stride;

			if (formattedString)
			{
				// Formatted output separates bytes with single spaces and has no trailing space:
				// three bytes give 3 * 3 - 1 = 8 characters, e.g. "0A 1B 2C".
				buf.Length = count > 0 ? count * 3 - 1 : 0;
				stride = 3;
			}
			else
			{
				buf.Length = count * 2;
				stride = 2;
			}

			for (int i = 0; i < count; i++)
			{
				byte b = value[offset + i];

				buf[i * stride] = byteToHexXlat[(b >> 4) & 15];
				buf[i * stride + 1] = byteToHexXlat[b & 15];

				if (formattedString && i != count - 1)
				{
					buf[i * stride + 2] = ' ';
				}
			}

			// The ellipsis marks truncation when ToFormattedHexString was given a count smaller
			// than the array.
			if (formattedString && value.Length > count)
			{
				buf.Append("...");
			}

			return buf.ToString();
		}

		private static string RemoveNonReadableSuffix(string str, string separator, string[] suffixes)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			int index = GetNonReadableSuffixIndex(str, separator, suffixes);
			if (index < 0)
			{
				return str;
			}

			bool found = false;

			foreach (string suffix in suffixes)
			{
				// The marker at the found index must match one of the known suffixes; otherwise
				// the string is returned unchanged.
				if (index + suffix.Length <= str.Length
					&& str.IndexOf(suffix, index, suffix.Length, StringComparison.Ordinal) == index)
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				return str;
			}

			return str.Substring(0, index);
		}

		private static int GetNonReadableSuffixIndex(string str, string separator, string[] suffixes)
		{
			// Both length candidates use the first suffix's length, so all suffixes in a table are
			// expected to be the same length.
			int uidLength = suffixes[0].Length;

			int sepIndex;

			int length = str.Length;
			// The separator is looked for at a fixed distance from the end: 32 characters plus the
			// suffix length, then 36 plus it in the second pass.
			int add = 32 + uidLength;

			if ((length -= add) >= 0)
			{
				for (sepIndex = 0; sepIndex < separator.Length; sepIndex++)
				{
					if (str[length + sepIndex] != separator[sepIndex])
					{
						break;
					}
				}

				if (sepIndex == separator.Length)
				{
					// current suffix has been found
					return length;
				}
			}

			// try the second
			length = str.Length;
			add = 36 + uidLength;

			if ((length -= add) >= 0)
			{
				for (sepIndex = 0; sepIndex < separator.Length; sepIndex++)
				{
					if (str[length + sepIndex] != separator[sepIndex])
					{
						break;
					}
				}

				if (sepIndex == separator.Length)
				{
					// current suffix has been found
					return length;
				}
			}

			return -1;
		}
		#endregion Private members
	}
}
