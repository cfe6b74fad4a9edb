namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// A step of every backup and restore run (BackupRestoreCommandBase.Processors). Nothing in
    /// this tree says which settings it saves; on restore, the configuration set step reads
    /// CrossProcessorData "AttributeAliasesToRestore" and "AttributeFriendlyNamesToRestore",
    /// which another step provides. Until that is known it adds nothing to the archive and
    /// restores nothing.
    /// </summary>
    public class SettingsProcessor : BackupRestoreProcessor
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
