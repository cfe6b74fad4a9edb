/*
 * Reports a failed backend administrator check and carries a reason that selects the localized
 * message.
 */
using System;
using Daldalio.Adaxes.BackupRestore.Resources;

namespace Daldalio.Adaxes.BackupRestore
{
	/// <summary>
	/// An exception of this type indicates that the account is not backend administrator
	/// </summary>
	public class EnsureBackendAdministratorException : BackupRestoreException
	{
		/// <summary>
		/// Only the reason constructor sets this; the other constructors leave the enum's default
		/// value.
		/// </summary>
		private readonly EnsureBackendAdministratorReason reason;

		public EnsureBackendAdministratorException() { }

		public EnsureBackendAdministratorException(string message)
			: base(message) { }

		public EnsureBackendAdministratorException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// innerException may be null, as when the account lacks rights rather than failing logon.
		/// </summary>
		public EnsureBackendAdministratorException(EnsureBackendAdministratorReason reason, Exception innerException)
			: base(BuildMessage(reason), innerException)
		{
			this.reason = reason;
		}

		#region Public Properties
		public EnsureBackendAdministratorReason Reason => reason;
		#endregion

		#region Private Methods
		/// <summary>
		/// A reason with no case here yields an empty message.
		/// </summary>
		private static string BuildMessage(EnsureBackendAdministratorReason reason)
		{
			switch (reason)
			{
				case EnsureBackendAdministratorReason.InvalidCredentials:
					return Strings.ProvidedCredentialsInvalid;

				case EnsureBackendAdministratorReason.AccountDoesNoHavePriveleges:
					return Strings.AccountDoesNotHavePermissions;

				default: return string.Empty;
			}
		}
		#endregion
	}
}
