using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils.Backup;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Backs up and restores the settings of the service's configuration
    /// (<see cref="ServiceInfo.OpenServiceConfiguration"/>) in the service's own backup document,
    /// <see cref="ServiceConfigHolder"/>: the mail, managed domain and Exchange sections, with the
    /// mail credentials only when the run backs up credentials; the document is kept encrypted, as
    /// the credentials step keeps its export. Restore runs the steps in reverse order, so the
    /// service configuration file step puts the archived file in place after this step's Restore:
    /// the settings are therefore written in RestoreComplete, the mail section marked as restored
    /// from backup so that the service takes it over when it starts.
    /// </summary>
    public class SettingsProcessor : BackupRestoreProcessor
    {
        private const string SettingsFileName = "ServiceConfig.xml";

        private ServiceConfigHolder settingsToRestore;

        protected override void Backup(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            ServiceConfigHolder holder = new ServiceConfigHolder();
            holder.LoadFrom(ServiceInfo.OpenServiceConfiguration(), context.BackupCredentials);

            byte[] data;
            using (MemoryStream stream = new MemoryStream())
            {
                new XmlSerializer(typeof(ServiceConfigHolder)).Serialize(stream, holder);
                data = stream.ToArray();
            }

            string processorDir = GetProcessorDirPath(context.ArchiveTmpDirectory);
            System.IO.Directory.CreateDirectory(processorDir);
            File.WriteAllBytes(Path.Combine(processorDir, SettingsFileName), Encryptor.EncryptData(data));
        }

        protected override void RestoreComplete(BackupRestoreContext context)
        {
            if (settingsToRestore == null)
            {
                return;
            }

            try
            {
                if (settingsToRestore.SmtpSettings != null)
                {
                    settingsToRestore.SmtpSettings.RestoredFromBackup = true;
                }
                settingsToRestore.SaveTo(ServiceInfo.OpenServiceConfiguration());
            }
            catch (Exception e)
            {
                // The other steps are complete and can no longer be rolled back.
                Logger.Log(LogMessagesBackupRestore.ErrorFailedToRestoreData, e.Message, new LogMessageOptions
                {
                    Exception = e
                });
            }
        }

        /// <summary>
        /// Only reads the archived settings; an archive without them leaves the configuration as
        /// the other steps restore it.
        /// </summary>
        protected override void Restore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string archivedFilePath = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), SettingsFileName);
            if (!File.Exists(archivedFilePath))
            {
                return;
            }

            byte[] data = Encryptor.DecryptData(File.ReadAllBytes(archivedFilePath));
            using (MemoryStream stream = new MemoryStream(data))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                settingsToRestore = (ServiceConfigHolder)new XmlSerializer(typeof(ServiceConfigHolder)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Restore writes nothing; the settings are written only once every step has succeeded.
        /// </summary>
        protected override void RollBackRestore(BackupRestoreContext context)
        {
            settingsToRestore = null;
        }

        private static string GetProcessorDirPath(string baseDirPath)
        {
            return Path.Combine(baseDirPath, "SettingsProcessor");
        }
    }
}
