using System.Text;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Base32 encoding of binary data (RFC 4648 alphabet A-Z, 2-7), as used for keys and tokens that
/// users read or type: the encoded text has no padding, and decoding ignores case and padding.
/// </summary>
internal static class Base32Encoder
{
	private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

	/// <summary>Encodes the data, five bits to a character, without '=' padding.</summary>
	public static string ToBase32String(byte[] data)
	{
		if (data == null)
		{
			throw new ArgumentNullException(nameof(data));
		}

		var result = new StringBuilder((data.Length * 8 + 4) / 5);
		int buffer = 0;
		int bitCount = 0;
		foreach (byte b in data)
		{
			buffer = (buffer << 8) | b;
			bitCount += 8;
			while (bitCount >= 5)
			{
				bitCount -= 5;
				result.Append(Alphabet[(buffer >> bitCount) & 0x1F]);
			}
		}
		if (bitCount > 0)
		{
			result.Append(Alphabet[(buffer << (5 - bitCount)) & 0x1F]);
		}
		return result.ToString();
	}

	/// <summary>
	/// Decodes Base32 text; letters may be of either case and trailing '=' padding is ignored.
	/// Bits left over at the end that do not make a whole byte are dropped.
	/// </summary>
	/// <exception cref="ArgumentException">The text holds a character that is not Base32.</exception>
	public static byte[] FromBase32String(string text)
	{
		if (text == null)
		{
			throw new ArgumentNullException(nameof(text));
		}

		text = text.TrimEnd('=');
		var result = new List<byte>(text.Length * 5 / 8);
		int buffer = 0;
		int bitCount = 0;
		foreach (char c in text)
		{
			int value = Alphabet.IndexOf(char.ToUpperInvariant(c));
			if (value < 0)
			{
				throw new ArgumentException("'" + c + "' is not a Base32 character.", nameof(text));
			}
			buffer = (buffer << 5) | value;
			bitCount += 5;
			if (bitCount >= 8)
			{
				bitCount -= 8;
				result.Add((byte)(buffer >> bitCount));
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// The text without the characters that are not Base32 (separators such as '-', spaces,
	/// padding), so that keys typed in groups can be decoded.
	/// </summary>
	public static string RemoveNonBase32Chars(string text)
	{
		if (text == null)
		{
			return null;
		}

		var result = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (Alphabet.IndexOf(char.ToUpperInvariant(c)) >= 0)
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}
}
