namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// A step of every backup and restore run (BackupRestoreCommandBase.Processors). Nothing in
    /// this tree says which files it saves; the log messages FileWasAdded and FileWasRestored
    /// name one file each. Until that is known it adds nothing to the archive and restores
    /// nothing.
    /// </summary>
    public class FilesBackupRestoreProcessor : BackupRestoreProcessor
    {
        protected override void Backup(BackupRestoreContext context)
        {
        }

        protected override void RestoreComplete(BackupRestoreContext context)
        {
        }

        protected override void Restore(BackupRestoreContext context)
        {
        }

        protected override void RollBackRestore(BackupRestoreContext context)
        {
        }
    }
}
