/*
 * Maps a ListViewDataProviderType value to the concrete ListViewDataProviderParams subclass. It
 * also names the property that carries that value, for use by the generic AbstractClassConverter
 * base.
 */
using Daldalio.Adaxes.Web.Common.Utils.Json;
using System;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    /// <summary>
	/// Converter of parameters of list view data provider. Allows to resolve
	/// concrete parameters at runtime by their <see cref="ListViewDataProviderType"/>.
	/// </summary>
	public class ListViewDataProviderParamsConverter :
        AbstractClassConverter<ListViewDataProviderParams, ListViewDataProviderType>
    {
        /// <summary>
        /// This matches the name of the ProviderType property that the params subclasses override,
        /// so renaming one side without the other breaks the mapping.
        /// </summary>
        protected override string PropertyName
        {
            get { return "ProviderType"; }
        }

        /// <summary>
        /// Each listed enum member maps to exactly one subclass. For example, ParentGroups yields
        /// ParentGroupsListViewDataProviderParams and Report yields
        /// ReportListViewDataProviderParams.
        /// </summary>
        protected override Type TryDetermineType(ListViewDataProviderType typeId)
        {
            switch (typeId)
            {
                case ListViewDataProviderType.DirectorySearch:
                    return typeof(DirectrorySearchListViewDataProviderParams);

                case ListViewDataProviderType.Report:
                    return typeof(ReportListViewDataProviderParams);

                case ListViewDataProviderType.Favorites:
                    return typeof(FavoritesListViewDataProviderParams);

                case ListViewDataProviderType.ScheduledReports:
                    return typeof(ScheduledReportsListViewDataProviderParams);

                case ListViewDataProviderType.GroupMembers:
                    return typeof(GroupMembersListViewDataProviderParams);

                case ListViewDataProviderType.ParentGroups:
                    return typeof(ParentGroupsListViewDataProviderParams);

                case ListViewDataProviderType.ApprovalRequests:
                    return typeof(ApprovalRequestsListViewDataProviderParams);

                case ListViewDataProviderType.ApprovalRequestApprovers:
                    return typeof(ApprovalRequestApproversListViewDataProviderParams);

                // Any value without a case, including an enum member added later but not listed
                // here, yields null rather than a type.
                default:
                    return null;
            }
        }
    }
}
