/*
 * Decides whether a list item is a directory computer that matches one of three restrictions: any
 * computer, workstations or servers, or domain controllers. Computer filters are compared for
 * equality, hashing and specificity by that restriction alone.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public class ComputersListViewItemFilter : ListViewItemFilter
	{
		private readonly ComputersListViewItemFilterRestriction restriction;

		public ComputersListViewItemFilter(ComputersListViewItemFilterRestriction restriction)
		{
			this.restriction = restriction;
		}

		public override ListViewItemFilterType FilterType => ListViewItemFilterType.Computers;

		public override bool DoesItemMeet(ListItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Items of any other entity type fail the filter rather than throwing, and so do
			// directory objects whose entity is not a DirectoryComputerDto.
			if (item.EntityType != ListItemEntityType.DirectoryObject)
			{
				return false;
			}

			var dto = item.Entity as DirectoryComputerDto;

			if (dto == null)
				return false;

			switch (this.restriction)
			{
				case ComputersListViewItemFilterRestriction.Any:
					return true;
				case ComputersListViewItemFilterRestriction.WorkstationsOrServersOnly:
					return dto.ComputerType == DirectoryComputerType.WorkstationOrServer;
				case ComputersListViewItemFilterRestriction.DomainControllersOnly:
					return dto.ComputerType == DirectoryComputerType.DomainController;
				default:
					// A restriction value outside the three handled cases throws instead of
					// matching or rejecting.
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// True when this restriction is Any or equals the other filter's. Any against
		/// DomainControllersOnly gives true, the reverse gives false, and a null or non-computer
		/// filter gives false.
		/// </summary>
		public override bool IsMoreSpecificFilter(ListViewItemFilter other)
		{
			var otherComputersListViewItemFilter = other as ComputersListViewItemFilter;

			if (otherComputersListViewItemFilter == null)
			{
				return false;
			}

			return this.restriction == ComputersListViewItemFilterRestriction.Any ||
			       this.restriction == otherComputersListViewItemFilter.restriction;
		}

		protected bool Equals(ComputersListViewItemFilter other)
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
			// Comparing exact types keeps a derived filter from equaling this one even when the
			// restriction is the same.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return Equals((ComputersListViewItemFilter)obj);
		}

		public override int GetHashCode()
		{
			return (int)this.restriction;
		}
	}
}
