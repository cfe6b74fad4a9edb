/*
 * Checks whether a state snapshot object is still up to date.
 */
namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IDirectoryChangesTracker
	{
		TrackDirectoryChangesResult IsUpToDate(object stateSnapshot);
	}
}
