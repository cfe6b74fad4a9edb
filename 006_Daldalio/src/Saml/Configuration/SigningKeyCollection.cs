/*
 * Keeps an identity provider's signing keys in the order they were added, refuses null, and gives
 * them out only by enumeration.
 */
using System.Collections;
using Daldalio.Saml.Tokens;

namespace Daldalio.Saml.Configuration;

/// <summary>
/// The keys an identity provider signs its messages with, as configured.
/// </summary>
public class SigningKeyCollection : IEnumerable<X509RawDataKeyIdentifierClause>
{
	private readonly List<X509RawDataKeyIdentifierClause> keys = new List<X509RawDataKeyIdentifierClause>();

	public void AddConfiguredKey(X509RawDataKeyIdentifierClause key)
	{
		if (key == null)
		{
			throw new ArgumentNullException(nameof(key));
		}
		// Duplicates are kept; if no key is ever added, checking a response always fails.
		keys.Add(key);
	}

	public IEnumerator<X509RawDataKeyIdentifierClause> GetEnumerator()
	{
		return keys.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
