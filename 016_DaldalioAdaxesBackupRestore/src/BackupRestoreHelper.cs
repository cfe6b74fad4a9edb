/*
 * Wraps directory creation, Windows service stop and start, and the backend administrator check so
 * that their failures surface as BackupRestoreException with a localized message and the cause
 * attached. The administrator check resolves a supplied credential, or the current process
 * account, to a SID and compares it with the service's default administrator SID. PrepareToBackup
 * and CleanupAfterBackup act only when credentials are backed up.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.ServiceProcess;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.BackupRestore
{
	internal static partial class BackupRestoreHelper
	{
		/// <summary>
		/// Only IOException is wrapped; other exceptions, such as an access denial, pass through
		/// unchanged.
		/// </summary>
		public static void CreateDirectory(string directory)
		{
			try
			{
				System.IO.Directory.CreateDirectory(directory);
			}
			catch (IOException ex)
			{
				throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.ErrorCreateDirTemplate, directory), ex);
			}
		}

		public static void StopService(string serviceName)
		{
			using (ServiceController controller = new ServiceController(serviceName))
			{
				// Stopping waits up to 15 minutes and starting up to 2. A timeout or any other
				// failure is rethrown as BackupRestoreException.
				TimeSpan timeout = new TimeSpan(0, 15, 0);
				try
				{
					Logger.Log(LogMessagesBackupRestore.StoppingService, serviceName);
					controller.Stop();
					controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
					Logger.Log(LogMessagesBackupRestore.ServiceStopped, serviceName);
				}
				catch (Exception e)
				{
					throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.ErrorServiceStoppingTemplate, serviceName), e);
				}
			}
		}

		public static void StartService(string serviceName)
		{
			using (ServiceController controller = new ServiceController(serviceName))
			{
				TimeSpan timeout = new TimeSpan(0, 2, 0);
				try
				{
					Logger.Log(LogMessagesBackupRestore.StartingService, serviceName);
					controller.Start();
					controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
					Logger.Log(LogMessagesBackupRestore.ServiceStarted, serviceName);
				}
				catch (Exception e)
				{
					throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.ErrorServiceStartingTemplate, serviceName), e);
				}
			}
		}

		public static void EnsureUserIsBackendAdministrator(ServiceInfo serviceInfo, NetworkCredential? credential)
		{
			if (serviceInfo == null)
			{
				throw new ArgumentNullException("serviceInfo");
			}

			NTAccount userAccount;

			// A supplied credential is first proven with a Windows logon; without one, the process
			// account is checked.
			if (credential != null)
			{
				try
				{
					NetworkCredentialHelper.EnsureCredentialValidViaLogonUser(credential);
				}
				catch (Exception ex)
				{
					throw new EnsureBackendAdministratorException(EnsureBackendAdministratorReason.InvalidCredentials, ex);
				}
				userAccount = new NTAccount(NetworkCredentialHelper.ExtractUserName(credential));
			}
			else
			{
				userAccount = new NTAccount(Environment.UserDomainName + @"\" + Environment.UserName);
			}

			SecurityIdentifier s;

			try
			{
				s = (SecurityIdentifier)userAccount.Translate(typeof(SecurityIdentifier));
			}
			catch (Exception ex)
			{
				throw new BackupRestoreException(ex.Message, ex);
			}

			// Only an exact match with the default service administrator SID passes; other
			// administrative rights do not count.
			if (!serviceInfo.DefaultServiceAdministratorSid.Equals(new Sid(s)))
			{
				throw new EnsureBackendAdministratorException(EnsureBackendAdministratorReason.AccountDoesNoHavePriveleges, null);
			}
		}

		internal static void PrepareToBackup(BackupRestoreContext context)
		{
			if (context.BackupCredentials)
			{
				SaveCredentialsToFileSystem(context.ServiceAdministratorCredential);
			}
		}

		internal static void CleanupAfterBackup(BackupRestoreContext context)
		{
			if (context.BackupCredentials)
			{
				FileSystemCredentialStorage.Instance.Cleanup();
			}
		}
	}
}
