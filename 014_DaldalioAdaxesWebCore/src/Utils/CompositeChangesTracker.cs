using System;

namespace Daldalio.Adaxes.Web.Core.Utils {
	/// <summary>
	/// Combines state trackers to use them as a single state tracker.
	/// Directory changes are considered as a single state that is tracked by state trackers, and therefore can be stored
	/// via <see cref="IDirectoryChangesTracker" /> as a single state.
	/// </summary>
	public class CompositeChangesTracker : IDirectoryChangesTracker {
		private readonly IDirectoryChangesTracker[] changesTrackers;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="changesTrackers">State trackers to combine.</param>
		public CompositeChangesTracker(IDirectoryChangesTracker[] changesTrackers) {
			this.changesTrackers = changesTrackers;
		}

		/// <inheritdoc />
		public TrackDirectoryChangesResult IsUpToDate(object stateSnapshot) {
			// A null snapshot means no earlier state, and each tracker then gets null for its
			// part. A non-null snapshot has to be an array with one entry per tracker, in the same
			// order as the constructor's trackers.
			if (stateSnapshot != null) {
				// Object state snapshot is an array when it was created by the composite tracker earlier.
				if (!(stateSnapshot is Array array)) {
					throw new ArgumentException("stateSnapshot");
				}

				if (array.Length != changesTrackers.Length) {
					throw new ArgumentException("stateSnapshot");
				}
			}

			var newStateSnapshot = new object[changesTrackers.Length];
			var isUpToDate = true;
			for (var i = 0; i < changesTrackers.Length; i++) {
				var tracker = changesTrackers[i];
				// This cast expects an object[], so an array of any other element type passes the
				// checks above but fails here.
				var stateSnapshotPart = ((object[])stateSnapshot)?[i];
				var result = tracker.IsUpToDate(stateSnapshotPart);
				// Every tracker still runs after one reports stale, so each part of the new
				// snapshot is refreshed. The whole is up to date only if all parts are.
				isUpToDate = isUpToDate && result.IsUpToDate;
				newStateSnapshot[i] = result.NewStateSnapshot;
			}

			return new TrackDirectoryChangesResult(isUpToDate, newStateSnapshot);
		}
	}
}
