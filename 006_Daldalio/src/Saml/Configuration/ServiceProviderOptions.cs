namespace Daldalio.Saml.Configuration;

/// <summary>
/// The settings of this service provider that SAML messages are checked against.
/// </summary>
public class ServiceProviderOptions
{
	/// <summary>
	/// The entity ID of this service provider; when set, an assertion restricted to other
	/// audiences is refused.
	/// </summary>
	public EntityId EntityId { get; set; }
}
