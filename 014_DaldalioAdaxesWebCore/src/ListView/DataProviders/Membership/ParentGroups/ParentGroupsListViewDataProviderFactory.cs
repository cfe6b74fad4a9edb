/*
 * Turns a data source request into creation parameters for the parent groups provider.
 * GetCreateProviderParams returns null when the request's DataProvider is not parent groups
 * parameters. Otherwise it loads the object and reports not-found when it is missing or its type
 * is not readable under host settings. Any readable object is accepted, with no group check. The
 * result packs a new list items builder from the backend RootDSE together with the object, the
 * indirect flag and the criteria.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using ParentGroupsDataProviderParamsDto = Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto.ParentGroupsDataProviderParamsDto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.ParentGroups;

[ServiceRegistration(typeof(IListViewDataProviderFactory))]
public class ParentGroupsListViewDataProviderFactory : ListViewDataProviderFactory<MembershipListViewDataProviderCreateParams, ParentGroupsListViewDataProvider>
{
    private readonly IDirectoryObjectProvider objectProvider;
    
    private readonly IHostAppOperationsSettings hostAppSettings;

    public ParentGroupsListViewDataProviderFactory(IDirectoryObjectProvider objectProvider, IHostAppOperationsSettings hostAppSettings, ListViewDataProviderFactoryContext context) : base(context)
    {
        this.objectProvider = objectProvider;
        this.hostAppSettings = hostAppSettings;
    }

    protected override async Task<MembershipListViewDataProviderCreateParams?> GetCreateProviderParams(CreateDataSourceRequest request, IListViewColumnAdapterProvider columnProvider)
    {
        // Both arguments are checked before the type test.
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        ExceptionHelper.ThrowIfNull(columnProvider, nameof(columnProvider));

        // A null result means this factory does not handle the request.
        if (request.DataProvider is not ParentGroupsDataProviderParamsDto providerParams)
        {
            return null;
        }

        IDirectoryObject directoryObject;
        try
        {
            directoryObject = await objectProvider.GetObjectAsync(providerParams.DirectoryObject);
        }
        catch (DirectoryObjectNotFoundException ex)
        {
            // Only the message is carried into ItemNotFoundException; the inner exception is not
            // passed on.
            throw new ItemNotFoundException(ex.Message);
        }

        // An unreadable object type gives the same default not-found message as a missing object.
        if (!hostAppSettings.IsObjectTypeReadable(directoryObject.Class))
        {
            throw new ItemNotFoundException(DirectoryObjectNotFoundException.DefaultMessage);
        }

        ListViewItemFetchInfo fetchInfo = ListViewDataProviderFactory<MembershipListViewDataProviderCreateParams, ParentGroupsListViewDataProvider>.BuildFetchInfo(request, columnProvider);

        // Each request gets its own list items builder from the backend RootDSE object.
        IListItemsBuilderFactory itemsBuilderFactory = (await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse))
            .As<IListItemsBuilderFactory>();
        // Indirect is taken from IndirectMembership, and the fetch task reads it to decide whether
        // an indirect phase runs.
        return new(itemsBuilderFactory.CreateListItemsBuilder(), fetchInfo)
        {
            Object = directoryObject,
            Indirect = providerParams.IndirectMembership,
            CriteriaSettings = providerParams.CriteriaSettings
        };
    }
}
