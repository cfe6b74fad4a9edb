/*
 * Query limits of a directory server, here only the maximum page size.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryServerQueryPolicies
{
	int MaxPageSize { get; }
}
