/*
 * Lets callers detect container changes while the tracker itself keeps no state. GetStateSnapshot
 * returns an opaque snapshot of a committed USN plus container information. IsSnapshotUpToDate
 * compares a caller's snapshot against current values and replaces it with a fresh one.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// 	<para>
/// Provides the functionality to get a snapshot of the state of the specified AD container
/// and keep track of changes made since this snapshot was taken.
/// </para>
/// </summary>
internal class StatelessDirectoryChangesTracker : BaseDirectoryChangesTracker
{
	public StatelessDirectoryChangesTracker(AdsPath containerPath)
			: base(containerPath)
	{ }

	public StatelessDirectoryChangesTracker(AdsPath containerPath, string[] objectTypes)
			: base(containerPath, objectTypes)
	{ }

	public object GetStateSnapshot()
	{
		long highestCommittedUsn = ReadHighestCommittedUsn();
		ContainerSnapshotInfo containerSnapshotInfo = Loader.LoadSnapshot();

		return new StateSnapshot(highestCommittedUsn, containerSnapshotInfo);
	}

	public bool IsSnapshotUpToDate(ref object stateSnapshot)
	{
		StateSnapshot state = stateSnapshot != null
			? (StateSnapshot)stateSnapshot
			: new StateSnapshot();

		long highestCommittedUsn = ReadHighestCommittedUsn();
		// An unchanged USN returns true without touching the snapshot; a null snapshot is compared
		// as USN 0.
		if (highestCommittedUsn == state.HighestCommittedUsn)
		{
			return true;
		}

		bool result;
		ContainerSnapshotInfo containerSnapshotInfo;

		// With no container information, as for a null snapshot, fresh information is loaded and
		// the result is false.
		if (state.ContainerInfo == null)
		{
			containerSnapshotInfo = Loader.LoadSnapshot();
			result = false;
		}
		else
		{
			result = Loader.IsUpToDate(state.ContainerInfo.Value, out containerSnapshotInfo);
		}

		// The caller's snapshot is replaced whenever the USN has moved, so the next call compares
		// against the current state.
		stateSnapshot = new StateSnapshot(highestCommittedUsn, containerSnapshotInfo);

		return result;
	}

	[Serializable]
	private struct StateSnapshot
	{
		private readonly long highestCommittedUsn;
		private readonly ContainerSnapshotInfo? containerInfo;

		public StateSnapshot(long highestCommittedUsn, ContainerSnapshotInfo containerInfo)
		{
			this.highestCommittedUsn = highestCommittedUsn;
			this.containerInfo = containerInfo;
		}

		public long HighestCommittedUsn
		{
			get
			{
				return highestCommittedUsn;
			}
		}

		public ContainerSnapshotInfo? ContainerInfo
		{
			get
			{
				return containerInfo;
			}
		}
	}
}
