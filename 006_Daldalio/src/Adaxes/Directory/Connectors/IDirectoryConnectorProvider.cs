/*
 * Looks up directory connectors by server or type; the list call defaults to on-premises plus
 * Azure AD.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorProvider
{
	IDirectoryConnector GetConnector(string server);
	IDirectoryConnector GetConnector(DirectoryType domainType);
	IList<IDirectoryConnector> GetConnectors(DirectoryTypes directoryTypes = DirectoryTypes.OnPremise | DirectoryTypes.AzureAD);
}
