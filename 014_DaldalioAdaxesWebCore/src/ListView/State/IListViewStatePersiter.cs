/*
 * Loads and saves untyped state data under a state ID string.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.State
{
	public interface IListViewStatePersiter
	{
		object LoadState(string stateId);
		void SaveState(string stateId, object stateData);
	}
}
