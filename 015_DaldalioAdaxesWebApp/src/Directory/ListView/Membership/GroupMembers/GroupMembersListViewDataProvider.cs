/*
 * Membership list-view data provider for the members of one group. It adds no behaviour to
 * MembershipListViewDataProvider. Its only work is to turn the group, the indirect-members flag
 * and the criteria settings into a fetch task, via FetchGroupMemberListItemTaskParams and the
 * injected factory. That task is passed to the base constructor together with the context and
 * services.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Infrastructure;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using System;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.GroupMembers
{
    public class GroupMembersListViewDataProvider : MembershipListViewDataProvider
    {
        public GroupMembersListViewDataProvider(
            IDirectoryGroup admGroup,
            bool loadIndirectMembers,
            Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto criteriaSettings,
            MembershipListViewDataProviderContext dataProviderContext,
            IDirectoryObjectProvider directoryObjectProvider,
            Func<FetchGroupMemberListItemTaskParams, FetchGroupMemberListItemTask> fetchMemberTaskFactory,
            IResourceProvider resourceProvider,
            IManagedDomainsUtils managedDomainsUtils,
            Func<IListItemValues> listItemValuesCreator)
            : base(dataProviderContext,
                CreateFetchItemTask(admGroup,
                                    loadIndirectMembers,
                                    criteriaSettings,
                                    dataProviderContext,
                                    fetchMemberTaskFactory),
                directoryObjectProvider,
                resourceProvider,
                managedDomainsUtils,
                listItemValuesCreator)
        {
        }

        /// <summary>
        /// This method is static because it runs inside the base constructor call, before the
        /// instance exists. The same dataProviderContext goes both to the base class and into the
        /// task parameters, so the provider and its fetch task share one context object.
        /// </summary>
        private static IFetchMembershipListItemTask CreateFetchItemTask(
            IDirectoryGroup admGroup,
            bool loadIndirectMembers,
            Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto criteriaSettings,
            MembershipListViewDataProviderContext dataProviderContext,
            Func<FetchGroupMemberListItemTaskParams, FetchGroupMemberListItemTask> fetchMemberTaskFactory)
        {
            // The group, the context and the factory are required. criteriaSettings is passed on
            // unchecked and may be null.
            if (admGroup is null)
                throw new ArgumentNullException(nameof(admGroup));

            if (dataProviderContext is null)
                throw new ArgumentNullException(nameof(dataProviderContext));

            if (fetchMemberTaskFactory is null)
                throw new ArgumentNullException(nameof(fetchMemberTaskFactory));

            var taskParams = new FetchGroupMemberListItemTaskParams(
                dataProviderContext,
                admGroup,
                loadIndirectMembers,
                criteriaSettings);

            return fetchMemberTaskFactory(taskParams);
        }
    }
}
