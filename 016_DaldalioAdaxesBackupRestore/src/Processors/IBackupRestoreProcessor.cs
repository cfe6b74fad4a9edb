namespace Daldalio.Adaxes.BackupRestore.Processors
{
	/// <summary>
	/// One step of a backup or restore run; the commands call the steps in list order for backup
	/// and in reverse order for restore.
	/// </summary>
	public interface IBackupRestoreProcessor
	{
		void Backup(BackupRestoreContext context);
		void RestoreComplete(BackupRestoreContext context);
		void Restore(BackupRestoreContext context);
		void RollBackRestore(BackupRestoreContext context);
	}
}
