/*
 * Passes directory-object list items whose Guid is absent from a fixed set of forbidden ids. Two
 * such filters are equal when their sets hold the same Guids, whatever the order or duplicates.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public class ForbiddenIdsListViewItemFilter : ListViewItemFilter
	{
		private readonly HashSet<Guid> objectIds;

		public ForbiddenIdsListViewItemFilter(IEnumerable<Guid> objectIds)
		{
			if (objectIds == null)
			{
				throw new ArgumentNullException(nameof(objectIds));
			}
			// Copying into a HashSet drops duplicate Guids, and later changes to the caller's
			// sequence do not reach the filter.
			this.objectIds = new HashSet<Guid>(objectIds);
		}

		public override ListViewItemFilterType FilterType => ListViewItemFilterType.ForbiddenIds;

		public override bool DoesItemMeet(ListItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Non-directory items fail, and directory items pass only when their Guid is not
			// forbidden, so an empty set passes every directory item.
			if (item.EntityType != ListItemEntityType.DirectoryObject)
			{
				return false;
			}

			DirectoryObjectDto dto = (DirectoryObjectDto)item.Entity;
			return !this.objectIds.Contains(dto.Guid);
		}

		public override bool IsMoreSpecificFilter(ListViewItemFilter other)
		{
			var otherIdsListViewItemFilter = other as ForbiddenIdsListViewItemFilter;

			if (otherIdsListViewItemFilter == null)
			{
				return false;
			}

			// True when the other filter forbids every Guid this one forbids: this {A} against
			// other {A, B} gives true. An empty set here makes any other ForbiddenIds filter
			// qualify.
			return otherIdsListViewItemFilter.objectIds.IsSupersetOf(this.objectIds);
		}

		protected bool Equals(ForbiddenIdsListViewItemFilter other)
		{
			return this.objectIds.SetEquals(other.objectIds);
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
			return Equals((ForbiddenIdsListViewItemFilter)obj);
		}

		/// <summary>
		/// The hash ignores the order the set enumerates, matching equality, so sets that are equal
		/// hash the same.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hash = 0;
				foreach (Guid id in this.objectIds)
				{
					hash ^= id.GetHashCode();
				}
				return hash;
			}
		}
	}
}
