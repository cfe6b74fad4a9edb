/*
 * Maps one NTDS directory identifier to a resolved identifier of the same type.
 */
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Directory.Ldap;

public interface IDirectoryIdentifierResolver
{
	NtdsDirectoryIdentifier ResolveDirectoryIdentifier(NtdsDirectoryIdentifier directoryId);
}
