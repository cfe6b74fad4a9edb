using System.Net;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.BackupRestore
{
	internal static partial class BackupRestoreHelper
	{
		/// <summary>
		/// Copies the service's replicated credentials into the local credential files, so that the
		/// credentials step can export them; CleanupAfterBackup deletes the files again. Runs as
		/// the given service administrator, or as the current user when none is given.
		/// </summary>
		private static void SaveCredentialsToFileSystem(NetworkCredential credential)
		{
			if (credential == null)
			{
				FileSystemCredentialStorage.Instance.ReplicateAllCredentialsToFileSystem();
				return;
			}

			Impersonator.Instance.RunImpersonated(credential, LOGON32_LOGON.LOGON32_LOGON_INTERACTIVE,
				LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT, true,
				FileSystemCredentialStorage.Instance.ReplicateAllCredentialsToFileSystem);
		}
	}
}
