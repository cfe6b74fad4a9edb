using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Provides methods for tracking of changes that may have occurred in underlying directories and/or Adaxes database.
    /// </summary>
    ///<remarks>
    /// Implementations of this interface are suitable for tracking changes that are tied to Adaxes:
    /// auto-generated attribute patterns, menus and other UI changes, managed modules, auto-generated
    /// managed objects, list views and so on.
    ///</remarks>
    public interface IDirectoryChangesTracker
    {
        /// <summary>
        /// Checks if directory data is up to date with the data previously queried by this tracker.
        /// </summary>
        /// <param name="stateSnapshot">State snapshot, which can be used to determine if directory data is up-to-date.</param>
        /// <returns>Result of data update check.</returns>
        TrackDirectoryChangesResult IsUpToDate(object stateSnapshot);

        /// <summary>
        /// Asynchronously checks if directory data is up to date with the data previously queried by this tracker.
        /// </summary>
        /// <param name="stateSnapshot">State snapshot, which can be used to determine if directory data is up-to-date.</param>
        /// <returns>Result of data update check.</returns>
        Task<TrackDirectoryChangesResult> IsUpToDateAsync(object stateSnapshot);
    }
}
