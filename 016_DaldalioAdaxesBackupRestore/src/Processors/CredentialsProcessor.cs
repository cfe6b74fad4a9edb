/*
 * Backs up and restores the contents of FileSystemCredentialStorage as an encrypted XML file in a
 * CredentialsProcessor subfolder. Backup runs only when the context asks for credentials and
 * writes the file into the archive temp directory. Restore first saves the current credentials to
 * the temp directory, then imports the archived ones and sets CredentialsRestored. RollBackRestore
 * imports that saved copy again if it exists. Export and import run while impersonating the
 * service administrator when a credential is set, and an impersonation failure is rethrown as
 * BackupRestoreException with a localized message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.BackupRestore.Resources;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    public class CredentialsProcessor : BackupRestoreProcessor
    {
        protected override void Backup(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // When credentials are excluded, no file is written, so a later Restore finds none and
            // does nothing.
            if (!context.BackupCredentials)
            {
                return;
            }

            string processorDirPath = GetProcessorDirPath(context.ArchiveTmpDirectory);

            System.IO.Directory.CreateDirectory(processorDirPath);
            BackupCredentials(Path.Combine(processorDirPath, credentialsFileName), context);
        }

        /// <summary>
        /// After a successful restore this processor has nothing left to do.
        /// </summary>
        protected override void RestoreComplete(BackupRestoreContext context)
        {
        }

        protected override void Restore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string archivedFilePath = Path.Combine(GetProcessorDirPath(context.ArchiveTmpDirectory), credentialsFileName);

            // Archives made without credentials have no file, so the restore is skipped and
            // CredentialsRestored is left untouched.
            if (!File.Exists(archivedFilePath))
            {
                return;
            }

            string processorDirPath = GetProcessorDirPath(context.TmpDirectory);

            System.IO.Directory.CreateDirectory(processorDirPath);
            // Saving the current credentials before importing is what lets RollBackRestore put
            // them back, so the save must come before the import.
            BackupCredentials(Path.Combine(processorDirPath, credentialsFileName), context);
            RestoreCredentials(archivedFilePath, context);

            // Set only after the import returns without throwing.
            context.CredentialsRestored = true;
        }

        protected override void RollBackRestore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string filePath = Path.Combine(GetProcessorDirPath(context.TmpDirectory), credentialsFileName);

            // No saved copy means Restore returned before saving one, so there is nothing to put
            // back.
            if (File.Exists(filePath))
            {
                RestoreCredentials(filePath, context);
            }
        }

        private static void BackupCredentials(string filePath, BackupRestoreContext context)
        {
            byte[] contentBytes;

            if (context.ServiceAdministratorCredential != null)
            {
                try
                {
                    // The export runs under the administrator's interactive logon, and its bytes
                    // are returned from the delegate.
                    contentBytes = Impersonator.Instance.RunImpersonated(
                        context.ServiceAdministratorCredential,
                        LOGON32_LOGON.LOGON32_LOGON_INTERACTIVE,
                        LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT,
                        true,
                        BackupCredentialsCore
                    );
                }
                catch (ImpersonationException ex)
                {
                    throw new BackupRestoreException(
                        FormattedMessageUtils.EnsureAccuracy(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ErrorImpersonateServiceAdminTemplate,
                                ex.Message
                            )
                        )
                    );
                }
            }
            else
            {
                contentBytes = BackupCredentialsCore();
            }

            // Encryption happens after the export and outside impersonation; RestoreCredentials
            // decrypts in the same place, before the import.
            contentBytes = Encryptor.EncryptData(contentBytes);
            File.WriteAllBytes(filePath, contentBytes);
        }

        private static byte[] BackupCredentialsCore()
        {
            using (MemoryStream contentBuffer = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // UTF-8 is set explicitly because the writer targets a raw byte stream.
                settings.Encoding = Encoding.UTF8;

                using (XmlWriter x = XmlWriter.Create(contentBuffer, settings))
                {
                    FileSystemCredentialStorage.Instance.ExportXml(x);
                }

                // ToArray runs after the XmlWriter has been disposed, so all buffered output has
                // been flushed into the stream.
                return contentBuffer.ToArray();
            }
        }

        private static void RestoreCredentials(string filePath, BackupRestoreContext context)
        {
            // Decryption happens before impersonation, so only the import runs as the
            // administrator.
            byte[] data = File.ReadAllBytes(filePath);
            data = Encryptor.DecryptData(data);

            if (context.ServiceAdministratorCredential != null)
            {
                try
                {
                    Impersonator.Instance.RunImpersonated(
                        context.ServiceAdministratorCredential,
                        LOGON32_LOGON.LOGON32_LOGON_INTERACTIVE,
                        LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT,
                        true,
                        delegate ()
                        {
                            RestoreCredentialsCore(data);
                        });
                }
                catch (ImpersonationException ex)
                {
                    throw new BackupRestoreException(
                        FormattedMessageUtils.EnsureAccuracy(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ErrorImpersonateServiceAdminTemplate,
                                ex.Message
                            )
                        )
                    );
                }
            }
            else
            {
                // With no credential, the import runs in the current security context.
                RestoreCredentialsCore(data);
            }
        }

        private static void RestoreCredentialsCore(byte[] data)
        {
            XmlReaderSettings settings = new XmlReaderSettings();

            using (MemoryStream contentBuffer = new MemoryStream(data))
            using (XmlReader x = XmlReader.Create(contentBuffer, settings))
            {
                FileSystemCredentialStorage.Instance.ImportXml(x);
            }
        }

        private static string GetProcessorDirPath(string baseDirPath)
        {
            return Path.Combine(baseDirPath, "CredentialsProcessor");
        }

        private const string credentialsFileName = "Credentials.xml";
    }
}
