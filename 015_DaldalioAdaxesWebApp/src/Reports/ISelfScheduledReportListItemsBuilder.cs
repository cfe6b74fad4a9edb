/*
 * Declares one asynchronous method that builds list items without taking any arguments.
 */
namespace Daldalio.Adaxes.Web.App.Reports
{
	using System.Threading.Tasks;
	using Daldalio.Adaxes.Web.Core.ListItems;

	public interface ISelfScheduledReportListItemsBuilder
	{
		Task<IListItems> BuildListItems();
	}
}
