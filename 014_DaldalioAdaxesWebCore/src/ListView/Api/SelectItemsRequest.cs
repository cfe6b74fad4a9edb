/*
 * List request selecting items that match Criteria, which validation requires; UnselectOther
 * defaults to false when omitted.
 */
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
	public class SelectItemsRequest : ListViewRequestBase<SelectItemsRequest.SelectItemsRequestBody>
	{
		public class SelectItemsRequestBody
		{
			[Required]
			public ListViewSelectItemCriteria Criteria { get; set; }

			public bool UnselectOther { get; set; }
		}
	}
}
