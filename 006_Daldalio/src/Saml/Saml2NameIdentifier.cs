namespace Daldalio.Saml;

/// <summary>
/// The NameID of a SAML subject: the name under which the identity provider knows the user.
/// </summary>
public class Saml2NameIdentifier
{
	public Saml2NameIdentifier(string value)
	{
		Value = value;
	}

	public string Value { get; }
}
