namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// A step of every backup and restore run (BackupRestoreCommandBase.Processors). Nothing in
    /// this tree says which settings it saves; on restore, the configuration set step reads
    /// CrossProcessorData "AttributeAliasesToRestore" (one value) and
    /// "AttributeFriendlyNamesToRestore" (several values), which another step provides. Restore
    /// runs the steps in reverse order, so this step's Restore runs before the backend step's,
    /// and the values are added only to an archived adm-ConfigurationSetSettings record that
    /// lacks adm-AttributeAliases / adm-AttributeFriendlyNames (the backend export keeps both),
    /// which points at archives that held them outside the backend; their file name and format
    /// are not in this tree. Until they are known it adds nothing to the archive and restores
    /// nothing.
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
