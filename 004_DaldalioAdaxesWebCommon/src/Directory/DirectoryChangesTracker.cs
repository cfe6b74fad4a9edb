/*
 * Wraps an ADM directory changes tracker so callers can ask whether a state snapshot is still
 * current, either blocking or as a Task. Both paths pass the snapshot by reference to the wrapped
 * IsUpToDate. They return its boolean together with whatever snapshot value it leaves behind, so
 * callers keep the possibly refreshed snapshot for the next check.
 */
using System.Threading.Tasks;
using System;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Provides a tracking functionality for directory changes.
	/// </summary>
	public class DirectoryChangesTracker : IDirectoryChangesTracker
	{
		private Interop.Adsi.Utils.IAdmDirectoryChangesTracker admObject;
		/// <summary>
		/// DirectoryChangesTracker constructor.
		/// </summary>
		/// <param name="admObject">
		/// ADM object wrapped by this object.
		/// </param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="admObject"/> is null.
		/// </exception>
		public DirectoryChangesTracker(Interop.Adsi.Utils.IAdmDirectoryChangesTracker admObject)
		{
			if (admObject == null)
				throw new ArgumentNullException("admObject");
			this.admObject = admObject;
		}

		/// <summary>
		/// <see cref="IDirectoryChangesTracker.IsUpToDate"/>
		/// </summary>
		public TrackDirectoryChangesResult IsUpToDate(object stateSnapshot)
		{
			// Copied to a local because the wrapped call takes the snapshot by ref and may replace
			// it; the replaced value is what goes into the result.
			var tempSnapshot = stateSnapshot;		
			return new TrackDirectoryChangesResult(admObject.IsUpToDate(ref tempSnapshot), tempSnapshot);
		}


		/// <summary>
		/// <see cref="IDirectoryChangesTracker.IsUpToDateAsync"/>.
		/// </summary>
		public Task<TrackDirectoryChangesResult> IsUpToDateAsync(object stateSnapshot)
		{
			IsSnapshotUpToDateInvoker invoker = new IsSnapshotUpToDateInvoker(admObject, stateSnapshot);

			// Adapts the delegate's Begin/End pair to a Task; a fresh invoker per call keeps
			// concurrent checks from sharing one snapshot field.
			return Task.Factory.FromAsync<TrackDirectoryChangesResult>(invoker.BeginInvoke, invoker.EndEnvoke, null);
		}

		private class IsSnapshotUpToDateInvoker
		{
			private delegate bool IsUpToDateDelegate(ref object stateSnapshot);
			private IsUpToDateDelegate isUpToDateDelegate;
			private object stateSnapshot;
			public IsSnapshotUpToDateInvoker(Interop.Adsi.Utils.IAdmDirectoryChangesTracker directoryChangesTracker, object stateSnapshot)
			{
				this.isUpToDateDelegate = directoryChangesTracker.IsUpToDate;
				this.stateSnapshot = stateSnapshot;
			}
			public IAsyncResult BeginInvoke(AsyncCallback callback, object state)
			{
				return isUpToDateDelegate.BeginInvoke(ref stateSnapshot, callback, state);
			}
			public TrackDirectoryChangesResult EndEnvoke(IAsyncResult asyncResult)
			{
				// EndInvoke writes the ref value back into the field, so the result carries the
				// snapshot as left by the tracker.
				return new TrackDirectoryChangesResult(isUpToDateDelegate.EndInvoke(ref stateSnapshot, asyncResult), stateSnapshot);
			}
		}
	}
}
