/*
 * Reports whether a directory container changed since the last load by pairing the highest
 * committed USN with a snapshot taken from Loader. When the USN is unchanged, IsUpToDate returns
 * true without checking the snapshot. When it has changed, Loader checks whether the saved
 * snapshot still holds, and if so the saved USN moves forward. The lock on this keeps the USN and
 * snapshot consistent, while directory reads run outside it.
 */
namespace Daldalio.Adaxes.Utils;

using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

internal class DirectoryChangesTracker : BaseDirectoryChangesTracker, IDirectoryChangesTracker
{
	private long highestCommittedUsn;
	private ContainerSnapshotInfo? containerSnapshot;

	public DirectoryChangesTracker(AdsPath containerPath, bool reloadOnCreate) : base(containerPath)
	{
		if (reloadOnCreate)
		{
			Reload();
		}
	}

	public DirectoryChangesTracker(AdsPath containerPath, string[] objectTypes, bool reloadOnCreate) : base(containerPath, objectTypes)
	{
		if (reloadOnCreate)
		{
			Reload();
		}
	}

	public DirectoryChangesTracker(AdsPath containerPath, string[] objectTypes, ADS_SCOPEENUM searchScope, bool reloadOnCreate) : base(containerPath, objectTypes, searchScope)
	{
		if (reloadOnCreate)
		{
			Reload();
		}
	}

	public bool IsUpToDate
	{
		get
		{
			long savedHighestCommittedUsn;
			ContainerSnapshotInfo? containerSnapshotInfo;

			lock (this)
			{
				savedHighestCommittedUsn = highestCommittedUsn;
				containerSnapshotInfo = containerSnapshot;
			}

			long currentHighestCommittedUsn = ReadHighestCommittedUsn();

			//No changes - OK
			if (currentHighestCommittedUsn == savedHighestCommittedUsn)
			{
				return true;
			}

			// No snapshot exists after Reset or before the first Reload, so any USN change counts
			// as out of date.
			if (containerSnapshotInfo == null || !Loader.IsUpToDate(containerSnapshotInfo.Value, out _))
			{
				return false;
			}

			lock (this)
			{
				// The saved USN moves forward so the next call can return true early on the USN
				// comparison alone.
				highestCommittedUsn = currentHighestCommittedUsn;

				return true;
			}
		}
	}

	[MemberNotNull(nameof(containerSnapshot))]
	public void Reload()
	{
		// The USN is read before the snapshot, so a change that lands between the two raises the
		// USN and triggers a snapshot check next time.
		long currentHighestCommittedUsn = ReadHighestCommittedUsn();
		ContainerSnapshotInfo containerSnapshotInfo = Loader.LoadSnapshot();

		lock (this)
		{
			highestCommittedUsn = currentHighestCommittedUsn;
			containerSnapshot = containerSnapshotInfo;
		}
	}

	public void Reset()
	{
		lock (this)
		{
			highestCommittedUsn = 0;
			containerSnapshot = null;
		}
	}
}
