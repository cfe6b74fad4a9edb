/*
 * Gets list view state by a string key.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.State
{
	public interface IListViewStateProvider
	{
		IListViewState GetState(string stateKey);
	}
}
