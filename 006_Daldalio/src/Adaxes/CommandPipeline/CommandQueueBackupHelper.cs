using System;
using System.Collections.Generic;
using System.Net;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Threading;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Utils.Ldif;

namespace Daldalio.Adaxes.CommandPipeline
{
    /// <summary>
    /// Saves the contents of ADAM command queue or restores if from the backup file(s).
    /// </summary>
    public class CommandQueueBackupHelper
    {
        private readonly string backendHost;
        private readonly int backendPort;
        private readonly string commandQueueContainerDN;
        private NetworkCredential credential;

        #region Constants and (static) readonly fields

        /// <summary>
        /// Written into the LDIF export in place of the container DN, and swapped back to the
        /// configured DN on import, so a backup can be restored under a different container DN.
        /// </summary>
        public const string CommandQueueContainerDNSubstitution = "[CommandQueue-{86962A79-CE21-4156-B8DC-697B49505789}]";
        public const string BackupFileName = @"AdaxesCommandQueueBackup.ldif";

        #endregion

        private readonly List<string> backupFiles = new List<string>();

        /// <summary>
        /// Constructs an instance of <see cref="CommandQueueBackupHelper"/> class.
        /// </summary>
        /// <param name="backendHost">
        /// Host name to be passed to AdamInstanceInfo class constructor.
        /// </param>
        /// <param name="backendPort">
        /// Port number to be passed to AdamInstanceInfo class constructor.
        /// </param>
        /// <param name="commandQueueContainerDn">
        /// DN of the container with the command queue to be backed up.
        /// Imported contents will be stored to this container also.
        /// </param>
        public CommandQueueBackupHelper(string backendHost, int backendPort, string commandQueueContainerDn)
        {
            // A negative port is rejected, but zero is accepted and passed on unchanged to
            // AdamInstanceInfo.
            ExceptionHelper.ThrowIfNullOrEmpty(backendHost, "backendHost");
            if (backendPort < 0)
                throw new ArgumentOutOfRangeException("backendPort");
            ExceptionHelper.ThrowIfNullOrEmpty(commandQueueContainerDn, "commandQueueContainerDn");
            this.backendHost = backendHost;
            this.backendPort = backendPort;
            this.commandQueueContainerDN = commandQueueContainerDn;
        }

        /// <summary>
        /// Gets the list of backup file paths. When saving, 1-st file from the list
        /// will be used to capture command queue contents. This operation
        /// can throw when the backup file is unavailable, so operation will be attempted
        /// for other (next in the list) files and if at least one of them will be
        /// available, then no exception will be thrown and the operation will be reported
        /// as successfully completed.
        /// When loading this property is ignored.
        /// </summary>
        public IList<string> BackupFiles
        {
            get { return this.backupFiles; }
        }

        /// <summary>
        /// Gets or sets the credential to be used for communicating
        /// to the backing NTDS instance.
        /// </summary>
        /// <remarks>
        /// If set to null, ADAM commands will be run on behalf of current user.
        /// </remarks>
        public NetworkCredential Credential
        {
            get { return credential; }
            set { credential = value; }
        }

        /// <summary>
        /// Saves the contents of the command queue to the backup file.
        /// Replaces previous backup file if it exists.
        /// </summary>
        public void SaveCommandQueue()
        {
            // Saving without any configured path throws rather than silently doing nothing.
            if (backupFiles.Count == 0)
                throw new InvalidOperationException(Strings.ErrorNoBackupFileSpecified);

            // Passes the 1-st specified path to operate with
            // LDIF dump file.

            String firstFilePath = backupFiles[0];

            // The export is always written to the first path; the old file is removed first so
            // that a failed run cannot leave a previous backup that would look current.
            if (File.Exists(firstFilePath))
                File.Delete(firstFilePath);

            LdifdeWrapper ldifde = new LdifdeWrapper(new AdamInstanceInfo(backendHost, backendPort));
            ldifde.IsImportMode = false;
            ldifde.BaseObjectDN = commandQueueContainerDN;
            // Only objects and attributes under the container DN are exported; the common
            // exclusion set is subtracted from what would otherwise be dumped.
            ldifde.ExcludedAttributes.UnionWith(LdifdeWrapper.CommonExcludeAttributes);
            ldifde.LdifFilePath = firstFilePath;
            ldifde.LogFileLocation = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
            ldifde.SamLogicEnabled = true;
            ldifde.SearchFilter = "(objectClass=*)";
            ldifde.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            // Every occurrence of the real container DN is rewritten to the substitution token,
            // which LoadCommandQueue maps back through LdifImportReplacement.
            ldifde.SubstitutionFrom = this.commandQueueContainerDN;
            ldifde.SubstitutionTo = CommandQueueContainerDNSubstitution;
            ldifde.Credential = credential;
            // Any failure of the export propagates before the copy loop runs, so the secondary
            // files keep their previous contents.
            ldifde.Run();

            // Copies the 1-st file to the other specified files.

            for (int i = 1; i < backupFiles.Count; i++)
            {
                String filePath = backupFiles[i];
                try
                {
                    // Secondary copies overwrite existing files; a failure on one path is
                    // swallowed and the remaining paths are still tried.
                    File.Copy(firstFilePath, filePath, true);
                }
                catch (Exception)
                {
                    // Ignores the error since operation does not require
                    // copying to all specified files.
                }
            }
        }

        /// <summary>
        /// Loads command queue contents from the backup file(s). Does not load anything
        /// if none of the specified backup files have been found.
        /// </summary>
        /// <remarks>
        /// If at least one of the specified backup file(s) is not in LDIF format
        /// (e.g. EP file or other file), then InnerException property of the exception thrown
        /// by LdifImporter.Import method should contain Win32Exception object with
        /// erorr ocde ERROR_LDIF_POSSIBLE_INVALID_EP_FILE_OR_PATH.
        /// </remarks>
        /// <param name="selectedFilePath">
        /// Returns the path of the file that was used to load command queue.
        /// If contents of no file has been loaded, then sets to null.
        /// </param>
        /// <returns>Returns true, if contents of any of the specified backup files
        /// have been successfully loaded. Returns false, if none of the backup
        /// files found. If any of the specified backup files is in wrong format,
        /// the excepion is thrown.</returns>
        public bool LoadCommandQueue(out String selectedFilePath)
        {
            DateTime latestModificationTime = DateTime.MinValue;
            selectedFilePath = null;

            // Picks the file with the newest last-write time; on equal times the earlier entry in
            // the list wins because the comparison is strict.
            foreach (String filePath in backupFiles)
            {
                if (File.Exists(filePath) && new FileInfo(filePath).Length > 0)
                {
                    // Local time is compared; a missing or empty file is skipped, and if no such file
                    // exists the method returns false with selectedFilePath left null.
                    DateTime modificationTime = File.GetLastWriteTime(filePath);
                    if (modificationTime > latestModificationTime)
                    {
                        latestModificationTime = modificationTime;
                        selectedFilePath = filePath;
                    }
                }
            }

            if (selectedFilePath == null)
                return false;

            FileInfo fileInfo = new FileInfo(selectedFilePath);
            // A file emptied after selection returns false with selectedFilePath reset to null.
            if (fileInfo.Length == 0)
            {
                selectedFilePath = null;
                return false;
            }

            // The existing container is deleted before import, so the restored LDIF replaces the
            // queue instead of colliding with entries already present.
            EnsureCommandQueueContainerDoesNotExist();

            LdifImporter importer = new LdifImporter(
                new AdamInstanceInfo(backendHost, backendPort).Server,
                credential,
                new LdifImportReplacement(CommandQueueContainerDNSubstitution, commandQueueContainerDN)
                );
            importer.Import(selectedFilePath, CancellationToken.None);

            return true;
        }

        /// <summary>
        /// Deletes the command queue container unconditionally.
        /// </summary>
        private void EnsureCommandQueueContainerDoesNotExist()
        {
            LdapDirectoryIdentifier directoryIdentifier;
            directoryIdentifier = new NtdsDirectoryIdentifier(backendHost, backendPort);

            var connection = new LdapConnectionBuilder(directoryIdentifier)
                .Build();
            if (credential != null)
                connection.Credential = credential;
            using (connection)
            {
                LdapSearchHelper searchHelper = new LdapSearchHelper(connection);
                // "1.1" asks the server for no attributes, so this is only an existence check; a
                // null result means there is nothing to delete.
                var container = searchHelper.FetchSingleEntry(commandQueueContainerDN, false, new string[] { "1.1" });
                if (container != null)
                {
                    LdapDeleteObjectHelper helper = new LdapDeleteObjectHelper(connection);
                    helper.DeleteObject(commandQueueContainerDN);
                }
            }
        }
    }
}
