/*
 * Carries the anchors of an explicit selection. ListViewSelection adds item-id anchors directly,
 * resolves index anchors to non-group rows and skips group-id anchors.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	public class SpecificItemsListViewSelectItemCriteria : ListViewSelectItemCriteria
	{
		public override ListViewSelectItemCriteriaType CriteriaType =>
			ListViewSelectItemCriteriaType.SpecificItem;

		public ListViewAnchor[] Items { get; }

		public SpecificItemsListViewSelectItemCriteria(ListViewAnchor[] items)
		{
			ExceptionHelper.ThrowIfNull(items, "items");

			Items = items;
		}
	}
}
