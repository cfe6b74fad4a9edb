/*
 * Creates a connection wrapper from an LDAP directory identifier and a network credential.
 */
using System.DirectoryServices.Protocols;
using System.Net;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Ldap;

public interface ILdapConnectionFactory
{
	ILdapConnection CreateConnection(LdapDirectoryIdentifier identifier, NetworkCredential credential);
}
