/*
 * Builds a GroupMembersListViewDataProvider from list-view creation info. CreateAsync accepts only
 * GroupMembersListViewDataProviderParams and loads the referenced object. It then checks that the
 * configuration allows reading that object type and views the object as a group. A membership
 * context is prepared from the fetch info and a new list-items builder taken from the global data
 * object. The group, indirect-members flag, criteria settings and context are then passed to the
 * injected creator delegate, which supplies the provider's remaining dependencies.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils;
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.GroupMembers
{
    public class GroupMembersListViewDataProviderFactory : ListViewDataProviderFactory
    {
        public GroupMembersListViewDataProviderFactory(
            Func<IDirectoryGroup, bool, Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto, MembershipListViewDataProviderContext, GroupMembersListViewDataProvider> dataProviderCreator,
            IDirectoryObjectProvider objectProvider,
            IConfigurationRestrictor configurationRestrictor,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory)
            : base(createDirectoryObjectParamsFactory)
        {
            // All three dependencies are required; createDirectoryObjectParamsFactory goes to the
            // base class without being checked here.
            if (dataProviderCreator is null)
                throw new ArgumentNullException(nameof(dataProviderCreator));

            if (objectProvider is null)
                throw new ArgumentNullException(nameof(objectProvider));

            if (configurationRestrictor is null)
                throw new ArgumentNullException(nameof(configurationRestrictor));

            this.objectProvider = objectProvider;
            this.configurationRestrictor = configurationRestrictor;
            this.dataProviderCreator = dataProviderCreator;
        }

        public override async Task<IListViewDataProvider?> CreateAsync(CreateListViewDataProviderInfo createInfo)
        {
            if (createInfo is null)
                throw new ArgumentNullException(nameof(createInfo));

            ListViewDataProviderParams? providerParams = createInfo.ProviderParams;
            // Any other parameter type returns null instead of throwing, meaning this factory
            // builds no provider for that request.
            if (providerParams is not GroupMembersListViewDataProviderParams typedProviderParams)
                return null;

            IDirectoryObject directoryObject = await this.objectProvider.GetObjectAsync(typedProviderParams.Group);

            // An object whose type the configuration does not allow reading is reported with the
            // same exception as a missing object.
            if (!configurationRestrictor.IsObjectTypeReadable(directoryObject.Class))
                throw new DirectoryObjectNotFoundException();

            // An object that cannot be viewed as a group fails here, and the group-specific error
            // template is passed along.
            IDirectoryGroup directoryGroup = directoryObject.As<IDirectoryGroup>(
                Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate);

            ListViewItemFetchInfo fetchInfo = ListViewDataProviderFactory.BuildFetchInfo(createInfo);

            // A new list-items builder is created on every call, so each provider gets its own
            // builder inside its context.
            IListItemsBuilderFactory listItemsBuilderFactory =
                (await objectProvider.GetWellKnownObjectAsync(
                    WellKnownDirectoryObject.AdmGlobalData)).As<IListItemsBuilderFactory>();

            IListItemsBuilder listItemsBuilder = listItemsBuilderFactory.CreateListItemsBuilder();

            MembershipListViewDataProviderContext dataProviderContext =
                new MembershipListViewDataProviderContext(fetchInfo, listItemsBuilder);

            return dataProviderCreator(
                directoryGroup,
                typedProviderParams.IndirectMembers,
                typedProviderParams.CriteriaSettings,
                dataProviderContext);
        }

        private readonly Func<IDirectoryGroup, bool, Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto, MembershipListViewDataProviderContext, GroupMembersListViewDataProvider> dataProviderCreator;
        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IConfigurationRestrictor configurationRestrictor;
    }
}
