/*
 * Matches directory group list items against one of three restrictions: any group, distribution
 * lists only or security groups only. Group filters are equated, hashed and ranked purely by that
 * restriction.
 */
using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public class GroupsListViewItemFilter : ListViewItemFilter
	{
		private readonly GroupsListViewItemFilterRestriction restriction;

		public GroupsListViewItemFilter(GroupsListViewItemFilterRestriction restriction)
		{
			this.restriction = restriction;
		}

		public override ListViewItemFilterType FilterType => ListViewItemFilterType.Groups;

		public override bool DoesItemMeet(ListItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (item.EntityType != ListItemEntityType.DirectoryObject)
			{
				return false;
			}

			// A directory object that is not a DirectoryGroupDto, such as a computer, fails the
			// filter.
			var dto = item.Entity as DirectoryGroupDto;

			if (dto == null)
				return false;

			switch (this.restriction)
			{
				case GroupsListViewItemFilterRestriction.Any:
					return true;
				case GroupsListViewItemFilterRestriction.DistributionListsOnly:
					return dto.GroupType == DirectoryGroupType.Distribution;
				case GroupsListViewItemFilterRestriction.SecurityGroupsOnly:
					return dto.GroupType == DirectoryGroupType.Security;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// True when this restriction is Any or identical to the other's. Any against
		/// SecurityGroupsOnly yields true, DistributionListsOnly against SecurityGroupsOnly yields
		/// false, and a filter of another class yields false.
		/// </summary>
		public override bool IsMoreSpecificFilter(ListViewItemFilter other)
		{
			var otherGroupsListViewItemFilter = other as GroupsListViewItemFilter;

			if (otherGroupsListViewItemFilter == null)
			{
				return false;
			}

			return this.restriction == GroupsListViewItemFilterRestriction.Any ||
			       this.restriction == otherGroupsListViewItemFilter.restriction;
		}

		protected bool Equals(GroupsListViewItemFilter other)
		{
			return this.restriction == other.restriction;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return Equals((GroupsListViewItemFilter)obj);
		}

		/// <summary>
		/// The restriction is the only state, so its integer value serves directly as a hash
		/// consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)this.restriction;
		}
	}
}
