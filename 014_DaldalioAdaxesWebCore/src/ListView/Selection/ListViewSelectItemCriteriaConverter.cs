/*
 * Maps the "CriteriaType" discriminator of a list-view selection criterion to its concrete
 * criteria class, which the shared base converter then creates.
 */
using System;

using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	public class ListViewSelectItemCriteriaConverter : AbstractClassConverter<ListViewSelectItemCriteria, ListViewSelectItemCriteriaType>
	{
		/// <inheritdoc/>
		protected override string PropertyName => "CriteriaType";

		/// <inheritdoc/>
		protected override Type TryDetermineType(ListViewSelectItemCriteriaType typeId)
		{
			switch (typeId)
			{
			case ListViewSelectItemCriteriaType.Everything:
				return typeof(EverythingListViewSelectItemCriteria);

			// The singular SpecificItem value maps to the plural-named
			// SpecificItemsListViewSelectItemCriteria class.
			case ListViewSelectItemCriteriaType.SpecificItem:
				return typeof(SpecificItemsListViewSelectItemCriteria);

			case ListViewSelectItemCriteriaType.Range:
				return typeof(RangeListViewSelectItemCriteria);

			case ListViewSelectItemCriteriaType.FirstItem:
				return typeof(FirstItemListViewSelectItemCriteria);

			case ListViewSelectItemCriteriaType.ItemFilter:
				return typeof(ItemFilterListViewSelectItemCriteria);

			default:
				// Unmatched values throw ArgumentOutOfRangeException naming only the parameter.
				throw new ArgumentOutOfRangeException(nameof(typeId));
			}
		}
	}
}
