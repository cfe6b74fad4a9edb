/*
 * Creates search result sources that read Azure AD objects through a backend store for one managed
 * domain, optionally with overridden domain settings. CreateAllSyncedObjectVisible produces a
 * factory whose settings manage synced objects from all domains, whatever the domain's own
 * synced-object management type is.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using AdmClientContext = Daldalio.Adaxes.ClientContext;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADSearchResultSourceFactory : SearchResultSourceFactoryBase
{
    private readonly AzureADManagedDomain domain;

    public AzureADSearchResultSourceFactory(AzureADManagedDomain domain, AzureADManagedDomainSettings overridenSettings)
    {
        if (overridenSettings == null)
        {
            this.domain = domain;
        }
        else
        {
            // Searches then use the domain returned by SetSettings with the overriding settings,
            // not the instance that was passed in.
            this.domain = (AzureADManagedDomain)domain.SetSettings(overridenSettings);
        }
    }

    protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, AdmClientContext clientContext)
    {
        // Each call builds a fresh store; the search's client context and DNRecover flag travel in
        // the operation context.
        var dataStore = new AzureADObjectBackendStore(domain);
        var backendOptions = new DirectoryConnectorOperationContext { ClientContext = clientContext, DNRecover = searchParameters.DNRecover };
        return new AzureADSearchResultSource(dataStore, DirectoryConnectorProvider.Instance.AzureADConnector, backendOptions);
    }

    public static AzureADSearchResultSourceFactory CreateAllSyncedObjectVisible(AzureADManagedDomain domain)
    {
        if (domain.Settings.SyncedObjectManagementOptions.ManagementType == ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGEALLDOMAINS)
        {
            // The domain already manages all domains, so its own settings are used without an
            // override.
            return new AzureADSearchResultSourceFactory(domain, null);
        }

        var managementOptions = new AdmDomainSyncedObjectManagementOptions
        {
            ManagementType = ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGEALLDOMAINS
        };
        return new AzureADSearchResultSourceFactory(domain, domain.Settings.SetSyncedObjectManagementOptions(managementOptions));
    }
}
