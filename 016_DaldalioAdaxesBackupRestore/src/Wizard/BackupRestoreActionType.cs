namespace Daldalio.Adaxes.BackupRestore.Wizard
{
	/// <summary>
	/// What the wizard does.
	/// </summary>
	public enum BackupRestoreActionType
	{
		Backup,
		Restore
	}
}
