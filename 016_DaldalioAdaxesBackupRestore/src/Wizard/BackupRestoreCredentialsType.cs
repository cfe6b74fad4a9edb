namespace Daldalio.Adaxes.BackupRestore.Wizard
{
	/// <summary>
	/// Whose credentials a wizard command runs with: the current user's, or the entered ones.
	/// </summary>
	public enum BackupRestoreCredentialsType
	{
		Current,
		Specified
	}
}
