/*
 * Persists named binary secrets as files, one per name, encrypted with Windows DPAPI
 * (ProtectedData) in CurrentUser scope with a fixed entropy array. A flag picks the per-user local
 * application data folder or the common application data folder, and the file name is the secret
 * name plus a fixed suffix. Reads, writes and deletes all take the same lock, so calls within one
 * process do not interleave. Because of the CurrentUser scope, only the same Windows user can
 * decrypt a secret, even in the common folder.
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using Daldalio.Adaxes.Utils.SystemLog;

	public static class SecretsStorage
	{
		private const string fileNameSuffix = ".CypheredValue.sdata";
		private static readonly byte[] entropy = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };

		internal const string ResetSecureStorageSecretName = "ResetSecureStorage";

		private static readonly object syncRoot = new object();

		public static void SetSecret(string name, byte[] value, bool currentUserFolder)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNull(value, "value");
			lock (syncRoot)
			{
				// FileMode.Create truncates an existing file, so setting a secret again replaces
				// the previous value.
				byte[] cypheredValue = ProtectedData.Protect(value, entropy, DataProtectionScope.CurrentUser);
				using (FileStream fileStream = new FileStream(GetSecretFilePath(name, currentUserFolder), FileMode.Create, FileAccess.Write))
				{
					fileStream.Write(cypheredValue, 0, cypheredValue.Length);
				}
			}
		}

		public static byte[] GetSecret(string name, bool currentUserFolder)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			lock (syncRoot)
			{
				string filePath = GetSecretFilePath(name, currentUserFolder);
				if (!File.Exists(filePath))
				{
					// A missing file gives null. A blob that fails to decrypt, such as one
					// protected by another user, also gives null after the failure is logged.
					return null;
				}

				using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					using (BinaryReader binaryReader = new BinaryReader(fileStream))
					{
						byte[] cypheredValue = binaryReader.ReadBytes((int)fileStream.Length);
						try
						{
							var secret = ProtectedData.Unprotect(cypheredValue, entropy, DataProtectionScope.CurrentUser);
							return secret;
						}
						catch (Exception exception)
						{
							Logger.Log(LogMessagesAdsi.UtilsFailedToUnprotectSecret, name, new LogMessageOptions { Exception = exception });
							return null;
						}
					}
				}
			}
		}

		public static bool DeleteSecret(string name, bool currentUserFolder)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			lock (syncRoot)
			{
				string filePath = GetSecretFilePath(name, currentUserFolder);
				if (!File.Exists(filePath))
				{
					return false;
				}
				// Returns false when there was nothing to delete, and true after removing the
				// file.
				File.Delete(filePath);
				return true;
			}
		}

		private static string GetSecretFilePath(string name, bool currentUserFolder)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			// Example: name Key with currentUserFolder false gives the common data folder, a
			// separator, then Key.CypheredValue.sdata.
			string folder = currentUserFolder ? AdaxesEnvironment.GetLocalApplicationDataDirectory(true) : AdaxesEnvironment.GetCommonApplicationDataDirectory();
			return folder + Path.DirectorySeparatorChar + name + fileNameSuffix;
		}
	}
}
