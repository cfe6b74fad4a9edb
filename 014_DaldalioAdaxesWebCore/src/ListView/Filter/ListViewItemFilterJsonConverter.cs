/*
 * Maps the "FilterType" discriminator of a list-view item filter to its concrete filter class, so
 * the shared base converter can create the right subtype. Six filter kinds are recognized, each
 * with its own class.
 */
using System;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public class ListViewItemFilterJsonConverter : AbstractClassConverter<ListViewItemFilter, ListViewItemFilterType>
	{
		/// <inheritdoc/>
		protected override string PropertyName => "FilterType";

		/// <inheritdoc/>
		protected override Type TryDetermineType(ListViewItemFilterType typeId)
		{
			switch (typeId)
			{
			case ListViewItemFilterType.ObjectType:
				return typeof(ObjectTypeListViewItemFilter);

			case ListViewItemFilterType.Users:
				return typeof(UsersListViewItemFilter);

			case ListViewItemFilterType.Groups:
				return typeof(GroupsListViewItemFilter);

			case ListViewItemFilterType.Computers:
				return typeof(ComputersListViewItemFilter);

			case ListViewItemFilterType.Path:
				return typeof(PathListViewItemFilter);

			// ForbiddenIds maps to a filter class of its own, like each of the other five kinds.
			case ListViewItemFilterType.ForbiddenIds:
				return typeof(ForbiddenIdsListViewItemFilter);

			default:
				// Any other value throws, and only the parameter name is reported; an enum member
				// added without a case here ends up at this throw.
				throw new ArgumentOutOfRangeException(nameof(typeId));
			}
		}
	}
}
