/*
 * List request whose body carries the grouping value as a plain string, possibly null.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
	public class SetGroupByRequest : ListViewRequestBase<SetGroupByRequest.SetGroupByRequestBody>
	{
		public class SetGroupByRequestBody
		{
			public string Value { get; set; }
		}
	}
}
