/*
 * Stores byte arrays as files named by a new GUID in a WebUIBlobStorage directory under the
 * application's temporary data folder, and reads or deletes them by that id. The constructor
 * prepares the directory; if it already exists, files not accessed for ten minutes are deleted.
 * Saving recreates the directory once if it has gone missing. Load and remove accept only ids that
 * parse as a GUID, and on any failure they wait a random delay, log the error and rethrow the
 * caught exception.
 */
using System;
using Daldalio.Adaxes.Utils;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils {
    public class BlobStorage : IBlobStorage {
        
        private static readonly TimeSpan FilesObsoletePeriod = TimeSpan.FromMinutes(10);
        private const int MaxDelay = 1000;
        private const string BlobStorageDirectoryName = "WebUIBlobStorage";


        public BlobStorage(ILogger logger, IDelayer delayer) {

            if (logger == null) {
                throw new ArgumentNullException("logger");
            }

            if (delayer == null) {
                throw new ArgumentNullException("delayer");
            }

            this.logger = logger;
            this.delayer = delayer;
            this.PrepareDirectory();
        }

        public string SaveBlob(byte[] blob) {

            // Returns the new blob id as a 32-digit hexadecimal string. Folder recreation is
            // allowed on this first attempt.
            return this.SaveBlobCore(blob, true);
        }

        public async Task<MemoryStream> LoadBlobAsync(string id) {

            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
            
            MemoryStream blobStream = null;
            Exception exception = null;

            String filePath = this.BuildFilePath(id);
            
            try {
                
                // The check sits inside the try, so a malformed id goes through the same delay,
                // log and rethrow path as an I/O failure.
                CheckFilePath(id);

                // The whole file is copied into memory and the stream is rewound to position 0.
                // The caller gets a readable stream that doesn't hold the file open.
                using (var fileStream = File.OpenRead(filePath)) {

                    blobStream = new MemoryStream();
                    fileStream.CopyTo(blobStream);
                    blobStream.Position = 0;
                }
            }
            catch (Exception ex) {
                exception = ex;
            }

            // The exception is held and handled after the try block, so the delay can be awaited
            // outside the catch.
            if (exception != null) {
                
                await this.delayer.RandomDelay(MaxDelay);

                this.logger.Error("Failed to write data to {0}. {1}", filePath, exception);

                throw exception;
            }

            return blobStream;
        }

        public async Task RemoveBlobAsync(string id) {

            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
            
            Exception exception = null;

            String filePath = this.BuildFilePath(id);

            try {
                
                CheckFilePath(id);

                File.Delete(filePath);
            }
            catch (Exception ex) {

                exception = ex;
            }

            if (exception != null) {
                
                await this.delayer.RandomDelay(MaxDelay);

                this.logger.Error("Failed to write data to {0}. {1}", filePath, exception);

                throw exception;
            }
        }
        
        private string BuildFilePath(string blobId) {

            String filePath = Path.Combine(this.blobStorageDirectoryPath, blobId + ".dat");

            return filePath;
        }

        private void PrepareDirectory() {

            string adaxesTempAppDataPath;

            try {

                adaxesTempAppDataPath = AdaxesEnvironment.GetTempApplicationDataDirectory(true);

                var curBlobStorageDirectoryPath = Path.Combine(adaxesTempAppDataPath, BlobStorageDirectoryName);

                if (!Directory.Exists(curBlobStorageDirectoryPath)) {
                    Directory.CreateDirectory(curBlobStorageDirectoryPath);
                }
                else {
                    this.CleanupObsoleteFiles(curBlobStorageDirectoryPath);
                }

                this.blobStorageDirectoryPath = curBlobStorageDirectoryPath;
            }
            catch (Exception ex) {

                // If preparation fails, the path is still set from the fallback call. A later save
                // to the missing directory then raises DirectoryNotFoundException, which triggers
                // another PrepareDirectory attempt.
                adaxesTempAppDataPath = AdaxesEnvironment.GetTempApplicationDataDirectory(false);

                this.logger.Error("Failed to create {0}. List view state for any user will not be persisted. {1}",
                    adaxesTempAppDataPath, ex);

                this.blobStorageDirectoryPath = Path.Combine(adaxesTempAppDataPath, BlobStorageDirectoryName);
            }
        }

        private void CleanupObsoleteFiles(string directoryPath) {
            
            try {
                var files = Directory.GetFiles(directoryPath);
                
                var exceptions = new Dictionary<string, Exception>(files.Length, StringComparer.OrdinalIgnoreCase);

                foreach (var file in files) {

                    try {
                        // A file is obsolete once its last access time plus ten minutes is earlier
                        // than now. For example, a file accessed at 10:00 survives a check at
                        // 10:09 and is deleted by one at 10:11.
                        if (File.GetLastAccessTime(file).Add(FilesObsoletePeriod) < DateTime.Now) {

                            File.Delete(file);
                        }
                    }
                    catch(Exception ex) {

                        // Per-file failures are collected and the loop continues. They are
                        // reported together as one warning, with one line per file.
                        exceptions[file] = ex;
                    }
                }

                if (exceptions.Count > 0) {
                    
                    var exceptionTextBuilder = new StringBuilder();

                    foreach (var pair in exceptions) {
                        exceptionTextBuilder.AppendLine();
                        exceptionTextBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", pair.Key, pair.Value.Message);
                    }

                    this.logger.Warning("Failed to delete blob storage obsolete files. {0}", exceptionTextBuilder);
                }
            }
            catch (Exception ex) {

                // This catch covers failures listing the directory. Cleanup problems only produce
                // a warning and do not stop construction.
                this.logger.Warning("Failed to delete blob storage obsolete files. {0}", ex);
            }
        }

        private string SaveBlobCore(byte[] blob, bool allowCreateFolder) {

            // A fresh GUID is generated on each attempt, so the retry after recreating the
            // directory writes under a different id, and that id is the one returned.
            var newGuid = Guid.NewGuid();
            var strBlobId = newGuid.ToString("N", CultureInfo.InvariantCulture);
            var filePath = this.BuildFilePath(strBlobId);

            try {

                File.WriteAllBytes(filePath, blob);
            }
            catch (DirectoryNotFoundException ex) {

                // allowCreateFolder limits recreation to one retry. The second attempt passes
                // false, so a persistent failure is logged and rethrown instead of recursing.
                if (allowCreateFolder) {

                    this.PrepareDirectory();
                    return this.SaveBlobCore(blob, false);
                }
                else {
                    this.logger.Error("Failed to write data to {0}. {1}", filePath, ex);
                    throw;
                }
            }
            catch (Exception ex) {

                this.logger.Error("Failed to write data to {0}. {1}", filePath, ex);
                throw;
            }

            return strBlobId;
        }

        private static void CheckFilePath(string blobId) {
            
            Guid guid;
            // Guid.TryParse also accepts forms with hyphens or braces. Such ids pass this check
            // but name a different file than the 32-digit form SaveBlob returns, so load doesn't
            // find it and delete has nothing to remove.
            if (!Guid.TryParse(blobId, out guid)) {

                throw new DirectoryNotFoundException();
            }
        }


        IDelayer delayer;
        string blobStorageDirectoryPath;
        readonly ILogger logger;
    }
}
