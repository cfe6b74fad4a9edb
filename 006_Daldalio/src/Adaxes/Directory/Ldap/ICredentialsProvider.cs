/*
 * Gives the network credential for a given NTDS directory identifier.
 */
using System.Net;
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Directory.Ldap;

public interface ICredentialsProvider
{
	NetworkCredential GetCredential(NtdsDirectoryIdentifier directoryId);
}
