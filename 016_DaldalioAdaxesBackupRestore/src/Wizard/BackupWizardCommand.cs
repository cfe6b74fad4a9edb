/*
 * Runs a backup by preparing the context, stopping the service and having each processor back up,
 * then cleaning up and restarting the service before recording the backup path as the most recent.
 * Failures at each stage are logged under one message id and rethrown.
 */
using System;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
	internal class BackupWizardCommand : BackupRestoreWizardCommandBase
	{
		private const int BackupRestoreProblemMessageId = 30000;
		private const string ServiceName = "Daldalio Adaxes Service";

		/// <summary>
		/// This field is write-only and false unless set; the base class reads it through
		/// GetBackupCredentialsParameter.
		/// </summary>
		bool backupCredentials;
		public bool BackupCredentials
		{
			set { backupCredentials = value; }
		}

		protected override bool GetBackupCredentialsParameter()
		{
			return backupCredentials;
		}

		protected override bool GetRestoreApprovalRequestsParameter()
		{
			return false;
		}

		protected override void Execute(BackupRestoreContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			try
			{
				BackupRestoreHelper.PrepareToBackup(context);
			}
			catch (Exception e)
			{
				Logger.Log(BackupRestoreProblemMessageId, new LogMessageOptions() {Exception = e});
				throw;
			}

			try
			{
				// Only BackupRestoreException is logged here. If stopping fails, the finally block
				// below is never entered, so no restart is attempted.
				BackupRestoreHelper.StopService(ServiceName);
			}
			catch (BackupRestoreException ex)
			{
				Logger.Log(BackupRestoreProblemMessageId, new LogMessageOptions() {Exception = ex});
				throw;
			}

			try
			{
				Backup(context);
			}
			finally
			{
				// Cleanup runs even when a processor failed; if cleanup throws, the restart is
				// skipped and the cleanup exception replaces any from Backup.
				try
				{
					BackupRestoreHelper.CleanupAfterBackup(context);
				}
				catch (Exception ex)
				{
					Logger.Log(BackupRestoreProblemMessageId, new LogMessageOptions() {Exception = ex});
					throw;
				}

				try
				{
					BackupRestoreHelper.StartService(ServiceName);
				}
				catch (BackupRestoreException ex)
				{
					Logger.Log(BackupRestoreProblemMessageId, new LogMessageOptions() {Exception = ex});
					throw;
				}
			}

			// This line is reached only when backup, cleanup and restart all succeed.
			BackupFileNameHelper.SetRecentBackupFileName(context.BackupFilePath);
		}

		private void Backup(BackupRestoreContext context)
		{
			try
			{
				// Processors run in list order, and the first failure stops the rest.
				for (int i = 0; i < Processors.Count; i++)
				{
					Processors[i].Backup(context);
				}
			}
			catch (BackupRestoreException ex)
			{
				Logger.Log(BackupRestoreProblemMessageId, new LogMessageOptions() {Exception = ex});
				throw;
			}
			catch (Exception ex)
			{
				Logger.Log(BackupRestoreProblemMessageId, new LogMessageOptions() {Exception = ex});
				// Other exceptions are wrapped, so processor failures always surface as
				// BackupRestoreException.
				throw new BackupRestoreException(ex.Message, ex);
			}
		}
	}
}
