/*
 * Result of IListViewSelection.Select; Success is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	public enum ListViewSelectItemResult
	{
		Success,
		Expired,
		NotReady
	}
}
