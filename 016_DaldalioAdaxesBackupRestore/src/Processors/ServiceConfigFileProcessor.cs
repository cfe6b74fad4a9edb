using System;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Backups and restores the service's configuration file (<see cref="ServiceInfo.ServiceConfigFilePath"/>).
    /// </summary>
    public class ServiceConfigFileProcessor : BackupRestoreProcessor
    {
        /// <summary>
        /// The name under which the file is stored both in the archive and in the rollback copy.
        /// Backup, Restore and RollBackRestore must all use the same name.
        /// </summary>
        private const string ServiceConfigFileName = "Daldalio.Adaxes.Service.dll.config";

        /// <summary>
        /// Copies the live file into this processor's folder of the archive temp directory. Any
        /// failure becomes a BackupRestoreException that keeps the original as its inner exception.
        /// </summary>
        protected override void Backup(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                // Each processor keeps its files in its own subfolder, so file names from
                // different processors cannot collide.
                string processorDir = GetProcessorDirPath(context.ArchiveTmpDirectory);
                System.IO.Directory.CreateDirectory(processorDir);
                // Overwrite is on so that a copy left in the same folder does not make this step
                // fail.
                File.Copy(ServiceInfo.ServiceConfigFilePath, Path.Combine(processorDir, ServiceConfigFileName), true);

                Logger.Log(LogMessagesBackupRestore.ServiceConfigFileBackedUp);
            }
            catch (Exception e)
            {
                throw new BackupRestoreException(
                    FormattedMessageUtils.EnsureAccuracy(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorBackupServiceConfigTemplate, e.Message)),
                    e);
            }
        }

        protected override void RestoreComplete(BackupRestoreContext context)
        {
            // nothing to do
        }

        /// <summary>
        /// The current file is first copied to the temp directory so RollBackRestore can put it
        /// back; a backup without the file leaves the current one in place.
        /// </summary>
        protected override void Restore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string archivedFilePath = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), ServiceConfigFileName);
            // An archive that lacks the file is not an error. Nothing is saved for rollback and
            // nothing is thrown.
            if (!File.Exists(archivedFilePath))
            {
                return;
            }

            try
            {
                string processorDir = GetProcessorDirPath(context.TmpDirectory);
                System.IO.Directory.CreateDirectory(processorDir);
                // This must happen before the next copy. Once the live file is overwritten,
                // RollBackRestore has nothing to put back.
                File.Copy(ServiceInfo.ServiceConfigFilePath, Path.Combine(processorDir, ServiceConfigFileName), true);

                File.Copy(archivedFilePath, ServiceInfo.ServiceConfigFilePath, true);

                Logger.Log(LogMessagesBackupRestore.ServiceConfigFileRestored);
            }
            catch (Exception e)
            {
                throw new BackupRestoreException(
                    FormattedMessageUtils.EnsureAccuracy(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorRestoreServiceConfigTemplate, e.Message)),
                    e);
            }
        }

        /// <summary>
        /// Puts back the copy that Restore saved. Errors here are not wrapped, unlike in Backup and
        /// Restore.
        /// </summary>
        protected override void RollBackRestore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string savedFilePath = Path.Combine(GetProcessorDirPath(context.TmpDirectory), ServiceConfigFileName);
            // No saved copy means Restore returned early or failed before saving, so the live file
            // was never touched.
            if (File.Exists(savedFilePath))
            {
                File.Copy(savedFilePath, ServiceInfo.ServiceConfigFilePath, true);
            }
        }

        private static string GetProcessorDirPath(string baseDirPath)
        {
            // Archive and temp directory share this folder name. An archive written under another
            // name is skipped silently by Restore.
            return Path.Combine(baseDirPath, "ServiceConfigFileProcessor");
        }
    }
}
