/*
 * Base for one Azure AD domain's sync tasks. The constructor builds a backend store for the
 * domain, gets a Graph client by the domain's name and takes the shared schema-update singleton.
 * Subclasses reach all three through protected properties, and Domain lets the task manager route
 * completion notices back to the domain's entry.
 */
using Microsoft.Graph.Beta;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
  internal abstract class AzureADSyncTaskBase : TaskAsync, IAzureADDomainSyncTask
  {
    private readonly AzureADObjectBackendStore backendStore;
    private readonly GraphServiceClient graphClient;
    private readonly AzureADSyncSchemaUpdates schemaUpdates;

    protected AzureADSyncTaskBase(AzureADManagedDomain managedDomain, IGraphServiceClientProvider graphClientProvider)
    {
      backendStore = new AzureADObjectBackendStore(managedDomain);
      graphClient = graphClientProvider.GetForDomain(managedDomain.Name);
      schemaUpdates = AzureADSyncSchemaUpdates.Instance;
    }

    public AzureADManagedDomain Domain => backendStore.ManagedDomain;

    protected AzureADObjectBackendStore BackendStore => backendStore;

    protected GraphServiceClient GraphClient => graphClient;

    protected AzureADSyncSchemaUpdates SchemaUpdates => schemaUpdates; 

    /// <summary>
    /// Reads the configuration each time it is accessed, so a change to the trace setting affects
    /// tasks already running.
    /// </summary>
    protected static bool IsTraceEnabled => ManagedDomainConfigurationSettings.Instance.AzureAD.Trace.Enabled;
  }
}
