/*
 * Base class for backup and restore steps. It implements the processor interface explicitly and
 * forwards each of its four calls unchanged to the protected abstract method of the same name, so
 * outside code reaches a step only through the interface while subclasses supply the work.
 */
namespace Daldalio.Adaxes.BackupRestore.Processors
{
    public abstract class BackupRestoreProcessor : IBackupRestoreProcessor
    {
        protected abstract void Backup(BackupRestoreContext context);
        protected abstract void RestoreComplete(BackupRestoreContext context);
        protected abstract void Restore(BackupRestoreContext context);
        protected abstract void RollBackRestore(BackupRestoreContext context);

        void IBackupRestoreProcessor.Backup(BackupRestoreContext context)
        {
            this.Backup(context);
        }

        void IBackupRestoreProcessor.RestoreComplete(BackupRestoreContext context)
        {
            this.RestoreComplete(context);
        }

        void IBackupRestoreProcessor.Restore(BackupRestoreContext context)
        {
            this.Restore(context);
        }

        void IBackupRestoreProcessor.RollBackRestore(BackupRestoreContext context)
        {
            this.RollBackRestore(context);
        }
    }
}
