namespace Daldalio.Saml;

/// <summary>
/// The entity ID of a SAML party (an identity provider or a service provider), as it stands in
/// the Issuer element of SAML messages.
/// </summary>
public class EntityId
{
	public EntityId(string id)
	{
		Id = id;
	}

	public string Id { get; set; }
}
