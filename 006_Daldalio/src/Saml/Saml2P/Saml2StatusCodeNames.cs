namespace Daldalio.Saml.Saml2P;

/// <summary>
/// Maps <see cref="Saml2StatusCode"/> to and from the status code URIs of SAML 2.0.
/// </summary>
internal static class Saml2StatusCodeNames
{
	private const string Prefix = "urn:oasis:names:tc:SAML:2.0:status:";

	public static string ToUri(Saml2StatusCode statusCode)
	{
		return Prefix + statusCode.ToString();
	}

	/// <summary>False for a URI that is none of the top-level codes.</summary>
	public static bool TryParse(string uri, out Saml2StatusCode statusCode)
	{
		statusCode = default;
		return uri != null
			&& uri.StartsWith(Prefix, StringComparison.Ordinal)
			&& Enum.TryParse(uri.Substring(Prefix.Length), false, out statusCode)
			&& Enum.IsDefined(typeof(Saml2StatusCode), statusCode);
	}
}
