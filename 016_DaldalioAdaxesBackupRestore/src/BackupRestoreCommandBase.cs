/*
 * Shared base for backup and restore console commands. It builds the ordered processor list on
 * first use and assembles a BackupRestoreContext from values that derived classes supply through
 * abstract hooks. CreateContext calls those hooks in a fixed order: file path, validation, temp
 * directory, service info, admin credential, then the two flags. It then creates the archive
 * subdirectory. Failures are logged, and any exception other than BackupRestoreException is
 * rethrown as one with the same message.
 */
namespace Daldalio.Adaxes.BackupRestore
{
	using System;
	using System.Collections.Generic;
	using System.Net;

	using Daldalio.Adaxes.BackupRestore.Processors;
	using Daldalio.Adaxes.Utils.CommandLine;
	using Daldalio.Adaxes.Utils.SystemLog;

	#region BackupRestoreCommandBase

	public abstract class BackupRestoreCommandBase : CommandLineCommand
	{
		#region Constructors.

		protected BackupRestoreCommandBase(ICollection<string> keys,
			ICollection<CommandLineArgument> possibleArguments,
			ICollection<CommandLineOption> possibleOptions)
			: base(keys, possibleArguments, possibleOptions)
		{
		}
		#endregion

		#region Protected Properties.

		/// <summary>
		/// Built once per command instance, with no locking. The order is significant because
		/// callers run the processors by index, so ZipProcessor comes last.
		/// </summary>
		protected IList<IBackupRestoreProcessor> Processors
		{
			get
			{
				if (this.processors == null)
				{
					this.processors = new List<IBackupRestoreProcessor>();
					this.processors.Add(new BackendBackupRestoreProcessor());
					this.processors.Add(new ServiceConfigFileProcessor());
					this.processors.Add(new LogDBProcessor());
					this.processors.Add(new CredentialsProcessor());
					this.processors.Add(new FilesBackupRestoreProcessor());
					this.processors.Add(new SettingsProcessor());
					this.processors.Add(new ZipProcessor());
				}
				return this.processors;
			}
		}
		#endregion

		#region Protected Methods.

		protected virtual BackupRestoreContext CreateContext()
		{
			try
			{
				string backupFilePath = GetBackupFilePath();
				// Validation runs before the temp directory is created, so an invalid path creates
				// nothing on disk.
				ValidateBackupFilePath(backupFilePath);
				string tmpDirectory = CreateTmpDirectory();
				// The callback comes from the derived class, which decides how to wait until the
				// service is ready.
				var serviceInfo = ServiceInfo.CreateCurrentComputerServiceInfo(GetWaitServiceReadyCallBack());
				// Needs the service info just built, so it must follow the previous line.
				var administratorCredential = GetServiceAdminCredential(serviceInfo);
				bool backupCredentials = GetBackupCredentialsParameter();
				bool restoreApprovalRequests = GetRestoreApprovalRequestsParameter();
				BackupRestoreContext context = new BackupRestoreContext(backupFilePath,
					tmpDirectory, serviceInfo, administratorCredential, backupCredentials, restoreApprovalRequests);
				// The archive's working directory under the temp directory must exist before any
				// processor runs.
				BackupRestoreHelper.CreateDirectory(context.ArchiveTmpDirectory);
				return context;
			}
			catch (BackupRestoreException exception)
			{
				Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
				{
					Exception = exception
				});
				throw;
			}
			catch (Exception exception)
			{
				Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
				{
					Exception = exception
				});
				throw new BackupRestoreException(exception.Message);
			}
		}

		protected abstract string GetBackupFilePath();

		protected abstract void ValidateBackupFilePath(string path);

		/// <summary>
		/// Deletes the temp directory and everything under it. An IOException is logged and
		/// swallowed; other exceptions, such as UnauthorizedAccessException, propagate.
		/// </summary>
		protected static void DeleteTmpDirectory(BackupRestoreContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			try
			{
				System.IO.Directory.Delete(context.TmpDirectory, true);
			}
			catch (System.IO.IOException exception)
			{
				Logger.Log(LogMessagesBackupRestore.ErrorDeleteDir, context.TmpDirectory, new LogMessageOptions
				{
					Exception = exception
				});
			}
		}

		protected abstract bool GetBackupCredentialsParameter();

		protected abstract bool GetRestoreApprovalRequestsParameter();

		protected abstract IWaitServiceReadyCallback GetWaitServiceReadyCallBack();

		protected abstract void Execute(BackupRestoreContext context);

		protected abstract NetworkCredential GetServiceAdminCredential(ServiceInfo serviceInfo);
		#endregion

		#region Private Methods.

		/// <summary>
		/// An empty format string formats the GUID in its default hyphenated form, giving a fresh
		/// folder name under the user's temp path for each run.
		/// </summary>
		private static string CreateTmpDirectory()
		{
			string result = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
				Guid.NewGuid().ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture));
			BackupRestoreHelper.CreateDirectory(result);

			return result;
		}

		#endregion

		#region Private Fields

		private List<IBackupRestoreProcessor> processors;
		#endregion
	}
	#endregion BackupRestoreCommandBase
}
