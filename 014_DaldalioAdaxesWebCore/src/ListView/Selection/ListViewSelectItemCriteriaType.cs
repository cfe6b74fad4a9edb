/*
 * Ways to pick items for selection; Everything is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	public enum ListViewSelectItemCriteriaType
	{
		Everything,
		SpecificItem,
		Range,
		FirstItem,
		ItemFilter
	}
}
