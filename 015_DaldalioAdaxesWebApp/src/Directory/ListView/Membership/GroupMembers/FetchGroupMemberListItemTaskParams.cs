/*
 * Immutable bundle of the arguments for one group-member fetch task: the membership data provider
 * context, the group, the indirect-members flag and the criteria settings.
 * GroupMembersListViewDataProvider builds it and hands it to the task factory. The constructor
 * stores the values as given without null checks; the provider checks the context and the group
 * beforehand, but not the criteria settings.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.GroupMembers
{
    public class FetchGroupMemberListItemTaskParams
    {
        public FetchGroupMemberListItemTaskParams(
            MembershipListViewDataProviderContext dataProviderContext,
            IDirectoryGroup admGroup,
            bool loadIndirectMembers,
            CriteriaSettingsDto criteriaSettings)
        {
            this.dataProviderContext = dataProviderContext;
            this.admGroup = admGroup;
            this.loadIndirectMembers = loadIndirectMembers;
            this.criteriaSettings = criteriaSettings;
        }

        public MembershipListViewDataProviderContext DataProviderContext => dataProviderContext;

        public IDirectoryGroup AdmGroup => admGroup;

        public bool LoadIndirectMembers => loadIndirectMembers;

        public CriteriaSettingsDto CriteriaSettings => criteriaSettings;

        private readonly MembershipListViewDataProviderContext? dataProviderContext;
        private readonly IDirectoryGroup? admGroup;
        private readonly bool loadIndirectMembers;
        private readonly CriteriaSettingsDto? criteriaSettings;
    }
}
