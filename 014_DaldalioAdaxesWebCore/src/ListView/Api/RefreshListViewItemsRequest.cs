/*
 * List request whose body carries item ids to refresh and flags for checking modified and deleted
 * items.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
	public class RefreshListViewItemsRequest : ListViewRequestBase<RefreshListViewItemsRequest.RefreshListViewItemsRequestBody>
	{
		public class RefreshListViewItemsRequestBody
		{
			public bool CheckModified { get; set; }

			public bool CheckDeleted { get; set; }

			public int[] ItemIds { get; set; }
		}
	}
}
