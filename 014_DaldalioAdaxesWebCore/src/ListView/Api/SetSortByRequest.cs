/*
 * List request whose body carries the new sort setting; Value is not marked required.
 */
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
	public class SetSortByRequest : ListViewRequestBase<SetSortByRequest.SetSortByRequestBody>
	{
		public class SetSortByRequestBody
		{
			public SortByDto Value { get; set; }
		}
	}
}
