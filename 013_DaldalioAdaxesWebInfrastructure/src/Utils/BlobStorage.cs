/*
 * Keeps byte arrays as .dat files in one folder under the temporary application data directory,
 * each named by a new GUID that serves as the blob's id. The constructor prepares the folder and
 * deletes files not accessed in the last ten minutes. SaveBlob returns the id that LoadBlob and
 * RemoveBlob later take. Reads and deletes accept only ids that parse as GUIDs, and failures are
 * logged before being rethrown. It is registered as a singleton, so every caller shares one folder
 * path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils {
    [ServiceRegistration(typeof(IBlobStorage), ServiceRegistrationScope.Singleton)]
    public class BlobStorage : IBlobStorage {

        private const string BlobStorageDirectoryName = "WebUIBlobStorage";
        private static readonly TimeSpan FilesObsoletePeriod = TimeSpan.FromMinutes(10);
        
        /// <summary>
        /// Set by PrepareDirectory, and set again when a save finds the folder missing.
        /// </summary>
        private string blobStorageDirectoryPath;
        private readonly ILogger logger;

        public BlobStorage(ILogger logger) {

            ExceptionHelper.ThrowIfNull(logger, "logger");

            this.logger = logger;
            this.PrepareDirectory();
        }

        public string SaveBlob(byte[] blob) {
            return this.SaveBlobCore(blob, true);
        }

        public byte[] LoadBlob(string id) {

            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");

            byte[] blob = null;
            // Any read failure, including an id rejected by CheckFilePath, is logged with the file
            // path and then rethrown.
            Exception eThrown = null;
            string filePath = this.BuildFilePath(id);
            try {
                CheckFilePath(id);
                blob = File.ReadAllBytes(filePath);
            }
            catch (Exception e) {
                eThrown = e;
            }

            if (eThrown != null) {
                this.logger.Error("Failed to read data from {0}. {1}", filePath, eThrown);
                throw eThrown;
            }
            
            return blob;
        }

        public void RemoveBlob(string id) {

            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");

            // Follows the LoadBlob pattern: a non-GUID id or a failed delete is logged and
            // rethrown.
            Exception eThrown = null;
            string filePath = this.BuildFilePath(id);
            try {
                CheckFilePath(id);
                File.Delete(filePath);
            }
            catch (Exception e) {
                eThrown = e;
            }

            if (eThrown != null) {
                this.logger.Error("Failed to write data to {0}. {1}", filePath, eThrown);
                throw eThrown;
            }
        }

        private string BuildFilePath(string blobId) {
            return Path.Combine(this.blobStorageDirectoryPath, blobId + ".dat");
        }

        private void PrepareDirectory() {
            string appDataDirectory;
            // On any failure the path is still set, from GetTempApplicationDataDirectory(false),
            // without creating the folder, so the constructor does not throw; the folder may then
            // not exist.
            try {
                appDataDirectory = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
                string newBlobStorageDirectoryPath = Path.Combine(appDataDirectory, BlobStorageDirectoryName);
                if (!System.IO.Directory.Exists(newBlobStorageDirectoryPath)) {
                    System.IO.Directory.CreateDirectory(newBlobStorageDirectoryPath);
                }
                else {
                    // Cleanup runs only when the folder already existed; a new folder has nothing
                    // to remove.
                    CleanupObsoleteFiles(newBlobStorageDirectoryPath);
                }
                this.blobStorageDirectoryPath = newBlobStorageDirectoryPath;
            }
            catch (Exception e) {
                appDataDirectory = AdaxesEnvironment.GetTempApplicationDataDirectory(false);
                this.logger.Error("Failed to create {0}. List view state for any user will not be persisted. {1}",
                    appDataDirectory, e);

                this.blobStorageDirectoryPath = Path.Combine(appDataDirectory, BlobStorageDirectoryName);
            }
        }

        private void CleanupObsoleteFiles(string directoryPath) {
            try {
                string[] filePaths = System.IO.Directory.GetFiles(directoryPath);
                // Per-file failures are collected so one bad file does not stop the loop, then
                // reported in a single warning; keys compare case-insensitively.
                var exceptions = new Dictionary<string, Exception>(filePaths.Length, StringComparer.OrdinalIgnoreCase);
                foreach (string filePath in filePaths) {
                    try {
                        // Example: a file last accessed at 09:00 local time is deleted when
                        // cleanup runs after 09:10.
                        if (File.GetLastAccessTime(filePath).Add(FilesObsoletePeriod) < DateTime.Now) {
                            File.Delete(filePath);
                        }
                    }
                    catch (Exception e) {
                        exceptions[filePath] = e;
                    }
                }

                if (exceptions.Count > 0) {
                    var message = new StringBuilder();
                    foreach (var item in exceptions) {
                        message.AppendLine();
                        message.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", item.Key, item.Value.Message);
                    }
                    this.logger.Warning("Failed to delete blob storage obsolete files. {0}", message);
                }
            }
            catch (Exception e) {
                // A failure outside the loop, such as listing the folder, is only logged, so
                // construction continues.
                this.logger.Warning("Failed to delete blob storage obsolete files. {0}", e);
            }
        }

        private string SaveBlobCore(byte[] blob, bool allowCreateFolder) {
            Guid blobId = Guid.NewGuid();
            // Format N gives 32 hex digits without hyphens, which is also the file name before
            // .dat.
            string id = blobId.ToString("N", CultureInfo.InvariantCulture);
            string filePath = this.BuildFilePath(id);
            try {
                File.WriteAllBytes(filePath, blob);
            }
            catch (DirectoryNotFoundException e) {
                // A missing folder triggers one PrepareDirectory and one retry. The retry passes
                // false, so a second miss is logged and rethrown instead of looping.
                if (allowCreateFolder) {
                    this.PrepareDirectory();
                    return this.SaveBlobCore(blob, false);
                }

                this.logger.Error("Failed to write data to {0}. {1}", filePath, e);
                throw;
            }
            catch (Exception e) {
                this.logger.Error("Failed to write data to {0}. {1}", filePath, e);
                throw;
            }

            return id;
        }

        /// <summary>
        /// Guid.TryParse accepts the common GUID formats, so ids with hyphens or braces also pass.
        /// Anything else, such as path text, is rejected as DirectoryNotFoundException before any
        /// file is touched.
        /// </summary>
        private static void CheckFilePath(string blobId) {
            Guid blobIdGuid;
            if (!Guid.TryParse(blobId, out blobIdGuid)) {
                throw new DirectoryNotFoundException();
            }
        }
    }
}
