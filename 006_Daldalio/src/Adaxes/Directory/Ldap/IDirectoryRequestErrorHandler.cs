/*
 * Takes a failed LDAP request and its DirectoryException, and returns a DirectoryRequest.
 */
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Directory.Ldap;

internal interface IDirectoryRequestErrorHandler
{
	DirectoryRequest HandleError(DirectoryRequest errorRequest, DirectoryException exception);
}
