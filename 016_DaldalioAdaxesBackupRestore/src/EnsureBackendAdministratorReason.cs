namespace Daldalio.Adaxes.BackupRestore
{
	/// <summary>
	/// Why an account was not accepted as the backend administrator.
	/// </summary>
	public enum EnsureBackendAdministratorReason
	{
		InvalidCredentials,
		AccountDoesNoHavePriveleges
	}
}
