using System;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	///<summary>Represents the result of directory changes tracking.</summary>
	public class TrackDirectoryChangesResult
	{
		public TrackDirectoryChangesResult(bool isUpToDate, object newStateSnapshot)
		{
			// Only the snapshot is required; the up-to-date flag may be either value.
			if (newStateSnapshot == null)
			{
				throw new ArgumentNullException("newStateSnapshot");
			}

			this.isUpToDate = isUpToDate;
			// When the client is up to date this is the same snapshot the client sent back, not a
			// new one.
			this.newStateSnapshot = newStateSnapshot;
		}

		///<summary>Gets a value indicating whether the client is up to date.</summary>
		///<value>true if the client is up to date; otherwise, false.</value>
		///<remarks>The <see cref="NewStateSnapshot" /> must be sent to the client only if <see cref="IsUpToDate" /> is false.</remarks>
		public bool IsUpToDate
		{
			get { return isUpToDate; }
		}

		///<summary>Gets the new state snapshot object.</summary>
		///<remarks>
		/// The state snapshot will be JSON-serialized and sent to the client. The client must give back the state snapshot in the track directory changes request the next time.
		/// If the client is up to date, the state snapshot will be the same one as was given back by the client.
		///</remarks>
		public object NewStateSnapshot
		{
			get { return newStateSnapshot; }
		}


		private bool isUpToDate;
		private object newStateSnapshot;
	}
}
