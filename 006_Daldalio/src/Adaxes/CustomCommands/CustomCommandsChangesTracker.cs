/*
 * Reports custom command changes through the cache's snapshot creation time, which callers hold as
 * an opaque state object.
 */
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.CustomCommands
{
	internal class CustomCommandsChangesTracker : AdmMarshalByRefObject, IAdmDirectoryChangesTracker
	{
		public object GetStateSnapshot()
		{
			long updatedAt = CustomCommandsCache.Instance.UpdatedAt;
			return updatedAt;
		}

		public bool IsUpToDate(ref object stateSnapshotArg)
		{
			long currentUpdatedAt = CustomCommandsCache.Instance.UpdatedAt;
			// The caller's state is current if it is a long not older than the cache stamp.
			// Otherwise it is replaced with the current stamp and false is returned.
			if (stateSnapshotArg is long previousUpdatedAt && previousUpdatedAt >= currentUpdatedAt)
				return true;

			stateSnapshotArg = currentUpdatedAt;
			return false;
		}
	}
}
