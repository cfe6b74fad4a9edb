using System;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Backups and restores log database file.
    /// </summary>
    public class LogDBProcessor : BackupRestoreProcessor
    {
        #region Const and static fields

        private const string LogDBFileName = "AdaxesLog.db3";

        #endregion

        #region Protected methods

        /// <summary>
        /// Implements backup of log database file.
        /// </summary>
        /// <param name="context"><see cref="BackupRestoreContext"/> object providing configuration for 
        /// the current backup or restore operation.</param>
        protected override void Backup(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                // With no live file, nothing is written under the processor directory. Restore
                // then finds no source file and leaves the current database untouched.
                if (!File.Exists(LogDBFilePath))
                {
                    // the log database doesn't exist for some reason - don't want to stop the backup
                    return;
                }

                string processorDir = GetProcessorDirPath(context.ArchiveTmpDirectory);
                System.IO.Directory.CreateDirectory(processorDir);

                // backup
                BackupLogDB(Path.Combine(processorDir, LogDBFileName));

                Logger.Log(LogMessagesBackupRestore.LogDBFileBackedUp);
            }
            catch (Exception e)
            {
                // wrap
                throw new BackupRestoreException(
                    FormattedMessageUtils.EnsureAccuracy(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorBackupLogDBFileTemplate, e.Message)),
                    e);
            }
        }

        /// <summary>
        /// Implements completion of backup or restore operation.
        /// </summary>
        /// <param name="context"><see cref="BackupRestoreContext"/> object providing configuration for 
        /// the current backup or restore operation.</param>
        protected override void RestoreComplete(BackupRestoreContext context)
        {
            // nothing to do
        }

        /// <summary>
        /// Implements restory of log database file.
        /// </summary>
        /// <param name="context"><see cref="BackupRestoreContext"/> object providing configuration for 
        /// the current backup or restore operation.</param>
        protected override void Restore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                // The snapshot goes under TmpDirectory, the same place RollBackRestore reads it
                // from. The two paths must stay in step.
                string processorDir = GetProcessorDirPath(context.TmpDirectory);
                System.IO.Directory.CreateDirectory(processorDir);

                // backup current database file so we can rollback the changes if something goes wrong
                BackupLogDB(Path.Combine(processorDir, LogDBFileName));

                // restore
                string sourcePath = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), LogDBFileName);
                // If no live database existed, no snapshot was taken. Rollback then finds nothing
                // to copy and keeps whatever was restored here.
                if (File.Exists(sourcePath))
                {
                    // don't restore the log database file if it doesn't present in the archive 
                    // but don't breach the operation - it's not critical
                    RestoreLogDB(sourcePath);

                    Logger.Log(LogMessagesBackupRestore.LogDBFileRestored);
                }
            }
            catch (Exception e)
            {
                // wrap
                throw new BackupRestoreException(
                    FormattedMessageUtils.EnsureAccuracy(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorRestorelogDBFileTemplate, e.Message)),
                    e);
            }
        }

        /// <summary>
        /// Implements rollback of restore.
        /// </summary>
        /// <param name="context"><see cref="BackupRestoreContext"/> object providing configuration for 
        /// the current backup or restore operation.</param>
        protected override void RollBackRestore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Unlike Backup and Restore, failures here are not wrapped and reach the caller as raw
            // IO exceptions.
            string backupPath = Path.Combine(GetProcessorDirPath(context.TmpDirectory), LogDBFileName);

            if (File.Exists(backupPath))
            {
                RestoreLogDB(backupPath);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets path to log database file in Binaries folder.
        /// </summary>
        private static string LogDBFilePath
        {
            // Resolved against the application base directory, so the backed-up file depends on
            // which executable hosts this code.
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogDB"), LogDBFileName); }
        }

        #endregion

        #region Private methods

        private static string GetProcessorDirPath(string baseDirPath)
        {
            // The same subdirectory name is used under both the archive and temp directories, so
            // each operation finds the file the other wrote.
            return Path.Combine(baseDirPath, "LogDBProcessor");
        }

        private static void BackupLogDB(string destinationPath)
        {
            string logDBFilePath = LogDBFilePath;
            if (!File.Exists(logDBFilePath))
            {
                return;
            }

            // Overwrite is allowed so repeated runs into the same directory don't fail on an
            // existing copy.
            File.Copy(logDBFilePath, destinationPath, true);
        }

        private static void RestoreLogDB(string sourcePath)
        {
            string logDBFilePath = LogDBFilePath;

            // File.Copy throws if the LogDB directory is missing. Any existing database is
            // overwritten in place.
            File.Copy(sourcePath, logDBFilePath, true);
        }

        #endregion
    }
}
