/*
 * List request naming the items to unselect as anchors; the body is required, but Items may be
 * null.
 */
using Daldalio.Adaxes.Web.Core.ListView.Anchors;

namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
	public class UnselectItemsRequest : ListViewRequestBase<UnselectItemsRequest.UnselectItemsRequestBody>
	{
		public class UnselectItemsRequestBody
		{
			public ListViewAnchor[] Items { get; set; }
		}
	}
}
