/*
 * Caches states by ID; SetState returns an IListViewState.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.State
{
	public interface IListViewStateCache
	{
		IListViewState GetState(string stateId);
		IListViewState SetState(IListViewState state);
	}
}
