/*
 * Gathers, for one Azure AD connector operation, the target object's path, bound object, Azure ID,
 * managed domain and Graph client, and resolves each one lazily on first use. Both constructors
 * and SetPath go through Init, which builds one shared lazy directory lookup. The path, object and
 * ID properties all read that lookup, so it runs at most once per path. SyncedWithOnPrem caches
 * its answer until SetPath replaces the path.
 */
using System.Runtime.InteropServices;
using Microsoft.Graph.Beta;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using AdmClientContext = Daldalio.Adaxes.ClientContext;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADOperationData
{
    private readonly AzureADDirectoryConnector connector;
    private readonly Lazy<AzureADManagedDomain> domain;
    private readonly Lazy<GraphServiceClient> client;
    private readonly DirectoryConnectorOperationContext context;
    private Lazy<AdsPath> objectPath;
    private Lazy<IAdmObject> @object;
    private Lazy<string> azureId;
    private readonly AzureADOperationDataOptions options;
    private bool? syncedWithOnPrem;

    public AzureADOperationData(AzureADManagedDomain domain, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
    {
        ExceptionHelper.ThrowIfNull(domain, nameof(domain));
        ExceptionHelper.ThrowIfNull(connector, nameof(connector));

        this.connector = connector;
        this.context = context;

        this.domain = new Lazy<AzureADManagedDomain>(() => domain);

        client = new Lazy<GraphServiceClient>(() => connector.ClientProvider.GetForDomain(domain.Name));
        // With no path, Init makes any read of ObjectPath, Object or ObjectId throw a COM
        // exception for ERROR_DS_NO_SUCH_OBJECT.
        Init(null);
    }

    public AzureADOperationData(AdsPath objectPath, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
    {
        ExceptionHelper.ThrowIfNull(objectPath, nameof(objectPath));
        ExceptionHelper.ThrowIfNull(connector, nameof(connector));

        this.connector = connector;
        this.context = context;

        // The domain is looked up from the path only when first needed, and later SetPath calls do
        // not change it.
        domain = new Lazy<AzureADManagedDomain>(() => (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(objectPath, false));

        // This reads the Domain property, so requesting the client also resolves the domain from
        // the path.
        client = new Lazy<GraphServiceClient>(() => connector.ClientProvider.GetForDomain(Domain.Name));
        Init(objectPath);
    }

    public AdsPath ObjectPath => objectPath.Value;

    public IAdmObject Object => @object.Value;

    public string ObjectId => azureId.Value;

    public AzureADManagedDomain Domain => domain.Value;

    public GraphServiceClient Client => client.Value;

    public DirectoryConnectorOperationContext Context => context;

    public AzureADOperationDataOptions Options
    {
        get => options;
        init => options = value;
    }

    public bool SyncedWithOnPrem
    {
        get
        {
            if (syncedWithOnPrem == null)
            {
                try
                {
                    // Anything other than true from the helper, including null, counts as not
                    // synced.
                    syncedWithOnPrem = AzureADUtils.IsSyncedWithOnPrem(Object) == true;
                }
                catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT))
                {
                    // A missing object is treated as not synced, and that answer is cached like
                    // any other.
                    syncedWithOnPrem = false;
                }
            }
            return syncedWithOnPrem.Value;
        }
    }

    public void SetPath(AdsPath path)
    {
        // A null path is ignored, which leaves the previous path and the cached sync state in
        // place.
        if (path == null)
        {
            return;
        }
        // Clears the cached sync flag so it is recomputed against the new object.
        syncedWithOnPrem = null;
        Init(path);
    }

    private void Init(AdsPath path)
    {
        Lazy<AdmSearchResult> searchResult;
        if (path == null)
        {
            searchResult = new Lazy<AdmSearchResult>(() => throw new ComExceptionBuilder(ComHresult.FromWin32(Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT)).CreateException());
        }
        else
        {
            searchResult = new Lazy<AdmSearchResult>(() =>
            {
                var attributes = new[]
                {
                    "objectClass",
                    "objectGuid",
                    "adm-AzureId"
                };

                // Options is read when the lookup first runs, not when Init runs, so a value set
                // through the init accessor after the constructor still takes effect.
                if ((Options & AzureADOperationDataOptions.AllowHiddenObjects) == 0)
                {
                    return connector.GetObject(path, attributes, false, context);
                }

                // With hidden objects allowed, a base-scope search uses a source factory that
                // makes all synced objects visible. The first hit is returned, and an empty result
                // throws DirectoryObjectNotFoundException.
                foreach (AdmSearchResult result in connector.BuildSearcher(context)
                    .BaseObjectPath(path)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                    .AddPropertiesToLoad(attributes)
                    .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible((AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(path, false)))
                    .Build())
                {
                    return result;
                }

                throw new DirectoryObjectNotFoundException();
            });
        }
        objectPath = new Lazy<AdsPath>(() => searchResult.Value.AdsPath);
        // Binding uses the shared search result and passes no client context.
        @object = new Lazy<IAdmObject>(() => AdmObjectBinder.BindToObject(searchResult.Value, (AdmClientContext)null, false));
        azureId = new Lazy<string>(() => searchResult.Value.GetValue<string>("adm-AzureId"));
    }
}
