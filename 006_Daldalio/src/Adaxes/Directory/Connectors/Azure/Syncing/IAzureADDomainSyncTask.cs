/*
 * A task under the ITask contract (execution mode, abort, execute) that also exposes the managed
 * Azure AD domain it works on.
 */
using Microsoft.Graph;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

internal interface IAzureADDomainSyncTask : ITask
{
	AzureADManagedDomain Domain { get; }
}
