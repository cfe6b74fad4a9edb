using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// The last step: on backup it writes the archive info (the service version) into the archive
    /// temp directory and packs that directory into the backup file; on restore, which runs the
    /// steps in reverse order, it runs first, unpacks the backup file and reads the archive info
    /// into the context for the other steps.
    /// </summary>
    public class ZipProcessor : BackupRestoreProcessor
    {
        private const string ArchiveInfoFileName = "ArchiveInfo.xml";

        protected override void Backup(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                context.ArchiveInfo = new ArchiveInfo(context.ServiceInfo);
                using (XmlWriter writer = XmlWriter.Create(Path.Combine(context.ArchiveTmpDirectory, ArchiveInfoFileName)))
                {
                    new XmlSerializer(typeof(ArchiveInfo)).Serialize(writer, context.ArchiveInfo);
                }
            }
            catch (Exception e)
            {
                throw new BackupRestoreException(Strings.ErrorCreateMetadataFile, e);
            }

            try
            {
                // The user has already agreed to overwrite an existing file.
                if (File.Exists(context.BackupFilePath))
                {
                    File.Delete(context.BackupFilePath);
                }

                ZipFile.CreateFromDirectory(context.ArchiveTmpDirectory, context.BackupFilePath);
            }
            catch (Exception e)
            {
                throw new BackupRestoreException(
                    FormattedMessageUtils.EnsureAccuracy(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorBackupFileTemplate, e.Message)),
                    e);
            }
        }

        protected override void RestoreComplete(BackupRestoreContext context)
        {
            // nothing to do
        }

        protected override void Restore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                ZipFile.ExtractToDirectory(context.BackupFilePath, context.ArchiveTmpDirectory);
            }
            catch (Exception e)
            {
                throw new BackupRestoreException(Strings.ErrorExtractFiles, e);
            }

            try
            {
                using (XmlReader reader = XmlReader.Create(Path.Combine(context.ArchiveTmpDirectory, ArchiveInfoFileName)))
                {
                    context.ArchiveInfo = (ArchiveInfo)new XmlSerializer(typeof(ArchiveInfo)).Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                throw new BackupRestoreException(Strings.ErrorReadBackupMetadata, e);
            }
        }

        /// <summary>
        /// Unpacking only writes into the temp directory, which the command deletes.
        /// </summary>
        protected override void RollBackRestore(BackupRestoreContext context)
        {
        }
    }
}
