/*
 * Bundles what is known about one directory server: its names, root DSE, schema and query
 * policies.
 */
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryServerInfo
{
	string Server { get; }

	string DomainName { get; }

	string ForestName { get; }

	IDirectoryRootDse RootDse { get; }

	IDirectorySchema DirectorySchema { get; }

	IDirectoryServerQueryPolicies QueryPolicies { get; }
}
