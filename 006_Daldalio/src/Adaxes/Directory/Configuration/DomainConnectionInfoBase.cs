/*
 * Base for connection data that carries the credential used to reach a domain.
 */
namespace Daldalio.Adaxes.Directory.Configuration
{
    public abstract class DomainConnectionInfoBase
    {
        public abstract DomainCredentialBase DomainCredential { get; }
    }
}
