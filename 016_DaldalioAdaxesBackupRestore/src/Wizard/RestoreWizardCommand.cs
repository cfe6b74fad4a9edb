/*
 * Carries out a restore. It stops the service, runs each processor's Restore from the last
 * processor to the first, then restarts the service even when the restore fails. If one processor
 * throws, the ones it already ran are rolled back and the error is rethrown as a
 * BackupRestoreException. RestoreComplete is called only after every processor succeeds.
 */
using System;
using Daldalio.Adaxes.BackupRestore.Processors;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
    internal class RestoreWizardCommand : BackupRestoreWizardCommandBase
    {
        private bool restoreApprovalRequests;
        
        /// <summary>
        /// Write-only: the value reaches the base class through
        /// GetRestoreApprovalRequestsParameter.
        /// </summary>
        public bool RestoreApprovalRequests
        {
            set { this.restoreApprovalRequests = value; }
        }
        
        protected override bool GetBackupCredentialsParameter()
        {
            return false;
        }
        
        protected override bool GetRestoreApprovalRequestsParameter()
        {
            return this.restoreApprovalRequests;
        }
        
        /// <summary>
        /// If stopping the service fails, the error is logged and rethrown before any processor
        /// runs, and no restart is attempted. An exception thrown while starting the service in the
        /// finally block replaces any exception already in flight from Restore.
        /// </summary>
        protected override void Execute(BackupRestoreContext context)
        {
            try
            {
                BackupRestoreHelper.StopService("Daldalio Adaxes Service");
            }
            catch (BackupRestoreException ex)
            {
                Logger.Log(LogMessagesBackupRestore.UnhandledException,
                    new LogMessageOptions { Exception = ex });
                throw;
            }

            try
            {
                this.Restore(context);
            }
            finally
            {
                try
                {
                    BackupRestoreHelper.StartService("Daldalio Adaxes Service");
                }
                catch (BackupRestoreException ex)
                {
                    Logger.Log(LogMessagesBackupRestore.UnhandledException,
                        new LogMessageOptions { Exception = ex });
                    throw;
                }
            }
        }

        /// <summary>
        /// Example with three processors: they run in the order 2, 1, 0. If index 1 fails,
        /// RollbackRestore gets index 1 and rolls back 1 and then 2.
        /// </summary>
        private void Restore(BackupRestoreContext context)
        {
            for (var index = this.Processors.Count - 1; index >= 0; --index)
            {
                BackupRestoreException error = null;
                var processor = this.Processors[index];

                try
                {
                    processor.Restore(context);
                }
                catch (BackupRestoreException ex)
                {
                    Logger.Log(LogMessagesBackupRestore.UnhandledException,
                        new LogMessageOptions { Exception = ex });
                    error = ex;
                }
                catch (Exception ex)
                {
                    Logger.Log(LogMessagesBackupRestore.UnhandledException,
                        new LogMessageOptions { Exception = ex });
                    // Any other exception is wrapped so callers see only BackupRestoreException,
                    // with the original kept as the inner exception.
                    error = new BackupRestoreException(ex.Message, ex);
                }

                if (error != null)
                {
                    this.RollbackRestore(context, index);
                    throw error;
                }
            }

            for (var index = this.Processors.Count - 1; index >= 0; --index)
            {
                this.Processors[index].RestoreComplete(context);
            }
        }

        /// <summary>
        /// Walks upward from the failing index, which undoes the processors in the reverse of the
        /// order they ran, starting with the one that failed.
        /// </summary>
        private void RollbackRestore(BackupRestoreContext context, int processorIndex)
        {
            Logger.Log(LogMessagesBackupRestore.RollingBackRestore);

            for (var index = processorIndex; index < this.Processors.Count; ++index)
            {
                this.Processors[index].RollBackRestore(context);            
            }

            Logger.Log(LogMessagesBackupRestore.RestoreRolledBack);
        }
    }
}
