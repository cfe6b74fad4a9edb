/*
 * Operator for column filters; And is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public enum ListViewColumnFilterOperator
	{
		And,
		Or
	}
}
