/*
 * Turns a data source request into creation parameters for the group members provider.
 * GetCreateProviderParams returns null when the request's DataProvider is not group members
 * parameters. Otherwise it loads the group, reports a not-found error when the object is missing
 * or its type is not readable under host settings, and requires the object to be a group. It then
 * builds fetch info from the request and columns. The result carries a new list items builder from
 * the backend RootDSE, plus the group, the indirect flag and the criteria.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using GroupMembersDataProviderParamsDto = Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto.GroupMembersDataProviderParamsDto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.GroupMembers;

[ServiceRegistration(typeof(IListViewDataProviderFactory))]
public class GroupMembersListViewDataProviderFactory : ListViewDataProviderFactory<MembershipListViewDataProviderCreateParams, GroupMembersListViewDataProvider>
{
    private readonly IDirectoryObjectProvider objectProvider;
    
    private readonly IHostAppOperationsSettings hostAppSettings;

    public GroupMembersListViewDataProviderFactory(IDirectoryObjectProvider objectProvider, IHostAppOperationsSettings hostAppSettings, ListViewDataProviderFactoryContext context) : base(context)
    {
        this.objectProvider = objectProvider;
        this.hostAppSettings = hostAppSettings;
    }

    protected override async Task<MembershipListViewDataProviderCreateParams?> GetCreateProviderParams(CreateDataSourceRequest request, IListViewColumnAdapterProvider columnProvider)
    {
        // Both arguments are checked before anything else, so a null request fails here rather
        // than at the type test.
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        ExceptionHelper.ThrowIfNull(columnProvider, nameof(columnProvider));

        // A null result means this factory does not handle the request.
        if (request.DataProvider is not GroupMembersDataProviderParamsDto providerParams)
        {
            return null;
        }

        IDirectoryObject directoryObject;
        try
        {
            directoryObject = await objectProvider.GetObjectAsync(providerParams.Group);
        }
        catch (DirectoryObjectNotFoundException ex)
        {
            // The directory exception becomes the web layer's ItemNotFoundException, keeping both
            // the message and the inner exception.
            throw new ItemNotFoundException(ex.Message, ex.InnerException);
        }

        if (!hostAppSettings.IsObjectTypeReadable(directoryObject.Class))
        {
            // An unreadable object type produces the same default not-found message as a missing
            // object.
            throw new ItemNotFoundException(DirectoryObjectNotFoundException.DefaultMessage);
        }

        // Casts the object to IDirectoryGroup, passing the not-a-group message template for the
        // case where it is some other kind of object.
        IDirectoryGroup directoryGroup = directoryObject.As<IDirectoryGroup>(Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate);
        
        ListViewItemFetchInfo fetchInfo = ListViewDataProviderFactory<MembershipListViewDataProviderCreateParams, GroupMembersListViewDataProvider>.BuildFetchInfo(request, columnProvider);

        // Each request gets its own list items builder, created through the backend RootDSE
        // object.
        IListItemsBuilderFactory itemsBuilderFactory = (await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse))
            .As<IListItemsBuilderFactory>();
        // Indirect is taken from IndirectMembers, and the fetch task reads it to decide whether an
        // indirect phase runs.
        return new(itemsBuilderFactory.CreateListItemsBuilder(), fetchInfo)
        {
            Object = directoryGroup,
            Indirect = providerParams.IndirectMembers,
            CriteriaSettings = providerParams.CriteriaSettings
        };
    }
}
