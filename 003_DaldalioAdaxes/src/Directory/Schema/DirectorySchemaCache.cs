/*
 * Specializes the generic ObjectsCache for directory schemas, storing each schema in a file named
 * after a hash of its context id. The base class calls back into these overrides for the key, the
 * file name, the mutex name and the handling of load, save and delete failures. With
 * reportErrorsToLogOnly set, save and delete failures go to the system log instead of the base
 * handling, while load failures are always swallowed. One static cleaner deletes long-unused
 * files, and each successful load refreshes a file's last-access time so that files still in use
 * are not deleted.
 */
using System;
using System.Globalization;
using System.IO;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Schema
{
    // Cache of directory schemas that saves them on disk
    internal class DirectorySchemaCache : ObjectsCache<string, IDirectorySchema>
    {
        #region Constants

        private const string cacheSubFolderName = "DirectorySchemaCache";
        private const string cacheFileExtension = ".SerializedObject";
        private const bool useTempFolderToCacheFile = true;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Static, so one cleaner serves every cache instance; it is given the same flag value as
        /// useTempFolderToCacheFile.
        /// </summary>
        private static readonly DirectorySchemaCacheCleaner cleaner =
            new DirectorySchemaCacheCleaner(
                GetCacheFolderPath(true, cacheSubFolderName),
                cacheFileExtension);

        private readonly bool reportErrorsToLogOnly;

        #endregion Fields
        #region Constructors

        public DirectorySchemaCache()
            : this(false)
        {
        }

        public DirectorySchemaCache(bool reportErrorsToLogOnly)
        {
            this.reportErrorsToLogOnly = reportErrorsToLogOnly;

            // Every constructor calls RunOnce, but only the first call starts a sweep.
            cleaner.RunOnce();
        }

        #endregion Constructors

        #region Base Class Implementation

        protected override bool UseTempFolderToCacheFile
        {
            get { return useTempFolderToCacheFile; }
        }

        protected override string GetKey(IDirectorySchema obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Schemas are keyed by context id, so two schemas with the same id share one cache
            // file.
            return obj.ContextId;
        }

        protected override string CacheSubFolderName
        {
            get
            {
                return cacheSubFolderName;
            }
        }

        protected override string GetMutexName(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // we use hash to be sure that mutex name does not contain prohibited characters
            return key.GetType().GUID.ToString("N") + "-" + GetKeyHash(key);
        }

        protected override string GetCacheFileName(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // For example, a key whose Fnv64.GetHash value is 0x1A2B gives
            // "1A2B.SerializedObject"; format "X" adds no leading zeros, so names differ in
            // length.
            return GetKeyHash(key) + cacheFileExtension;
        }

        private static string GetKeyHash(string key)
        {
            return Fnv64.GetHash(key).ToString("X", System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override IDirectorySchema HandleLoadFileException(string cacheFilePath, Exception exception)
        {
            // Every load error is dropped without logging, and null is returned in place of a
            // schema.
            return null;
        }

        protected override void OnCacheFileLoaded(string cacheFilePath)
        {
            if (cacheFilePath == null)
            {
                throw new ArgumentNullException("cacheFilePath");
            }

            // Touching the last-access time keeps the file newer than the cleaner's 30-day cutoff;
            // if the update fails, the error is ignored.
            MarkCacheFileAsAccessed(cacheFilePath);
        }

        private static void MarkCacheFileAsAccessed(string cacheFilePath)
        {
            try
            {
                File.SetLastAccessTimeUtc(cacheFilePath, DateTime.UtcNow);
            }
            catch (IOException)
            {
                // can fail when there is another operation running on the file.
                // it does not matter because we just want to update its last access time
            }
            catch (UnauthorizedAccessException)
            {
                // we do not have the rights to set time
                // it does not matter because we just want to update its last access time
            }
        }

        private static void LogDeleteFileException(string cacheFilePath, Exception exception)
        {
            if (exception is UnauthorizedAccessException)
            {
                // SUPPRESS 101
                Logger.Log(
                    108,
                    new object[]
                    {
                        AdaxesEnvironment.CurrentUsername,
                        cacheFilePath,
                        Path.GetDirectoryName(cacheFilePath)
                    },
                    null,
                    (object)null);
            }
            else
            {
                // SUPPRESS 101
                Logger.Log(
                    106,
                    cacheFilePath,
                    exception.Message,
                    null);
            }
        }

        #endregion Base Class Implementation

        #region Overrides

        protected override void HandleSaveFileException(string cacheFilePath, Exception exception)
        {
            if (cacheFilePath == null)
            {
                throw new ArgumentNullException("cacheFilePath");
            }

            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Without the flag, the base class decides how to report the error; with it,
            // access-denied errors and other errors go to the log under different message ids, and
            // access-denied entries also carry the current user and the folder.
            if (!reportErrorsToLogOnly)
            {
                base.HandleSaveFileException(cacheFilePath, exception);
            }
            else if (exception is UnauthorizedAccessException)
            {
                // SUPPRESS 101
                Logger.Log(
                    107,
                    new object[]
                    {
                        AdaxesEnvironment.CurrentUsername,
                        cacheFilePath,
                        Path.GetDirectoryName(cacheFilePath)
                    },
                    null,
                    (object)null);
            }
            else
            {
                // SUPPRESS 101
                Logger.Log(
                    105,
                    cacheFilePath,
                    exception.Message,
                    null);
            }
        }

        protected override void HandleDeleteFileException(
            string cacheFilePath, Exception exception)
        {
            if (cacheFilePath == null)
            {
                throw new ArgumentNullException("cacheFilePath");
            }

            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Uses the same split as HandleSaveFileException, with the delete-specific log
            // messages coming from LogDeleteFileException.
            if (!reportErrorsToLogOnly)
            {
                base.HandleDeleteFileException(cacheFilePath, exception);
            }
            else
            {
                LogDeleteFileException(cacheFilePath, exception);
            }
        }

        #endregion Overrides
    }
}
