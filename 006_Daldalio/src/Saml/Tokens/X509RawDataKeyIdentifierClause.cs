using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Daldalio.Saml.Tokens;

/// <summary>
/// Identifies a signing key by the raw data of its X.509 certificate: the DER bytes, or the
/// certificate's base64 text (with or without PEM armour) as bytes.
/// </summary>
public class X509RawDataKeyIdentifierClause
{
	private readonly byte[] certificateRawData;

	public X509RawDataKeyIdentifierClause(byte[] certificateRawData)
	{
		if (certificateRawData == null || certificateRawData.Length == 0)
		{
			throw new ArgumentNullException(nameof(certificateRawData));
		}
		this.certificateRawData = (byte[])certificateRawData.Clone();
	}

	public X509RawDataKeyIdentifierClause(X509Certificate2 certificate)
		: this(certificate?.RawData)
	{
	}

	/// <summary>A copy of the raw data the clause was made from.</summary>
	public byte[] GetX509RawData()
	{
		return (byte[])certificateRawData.Clone();
	}

	/// <summary>
	/// The certificate the raw data holds.
	/// </summary>
	/// <exception cref="System.Security.Cryptography.CryptographicException">The data holds no certificate.</exception>
	public X509Certificate2 CreateCertificate()
	{
		byte[] der = TryDecodeBase64Text(certificateRawData) ?? certificateRawData;
		return new X509Certificate2(der);
	}

	/// <summary>
	/// The DER bytes of base64 certificate text (PEM armour and whitespace dropped); null when the
	/// data is not base64 text, that is, when it is DER already.
	/// </summary>
	private static byte[] TryDecodeBase64Text(byte[] data)
	{
		string text;
		try
		{
			text = new UTF8Encoding(false, true).GetString(data);
		}
		catch (ArgumentException)
		{
			return null;
		}

		var base64 = new StringBuilder(text.Length);
		foreach (string line in text.Split('\n'))
		{
			string trimmed = line.Trim();
			if (trimmed.StartsWith("-----", StringComparison.Ordinal))
			{
				continue;
			}
			foreach (char c in trimmed)
			{
				if (!char.IsWhiteSpace(c))
				{
					base64.Append(c);
				}
			}
		}

		try
		{
			return base64.Length == 0 ? null : Convert.FromBase64String(base64.ToString());
		}
		catch (FormatException)
		{
			return null;
		}
	}
}
