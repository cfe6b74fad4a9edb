/*
 * Deletes files from one folder that have not been accessed for 30 days, working on a thread-pool
 * thread. A static flag guarded by a static lock lets a sweep start only once for all instances
 * together, unless queuing the work fails; in that case the flag is cleared so a later RunOnce can
 * try again. Per-file failures are logged and the sweep moves on to the next file.
 */
using System;
using System.IO;
using System.Threading;

using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Schema
{
    internal sealed class DirectorySchemaCacheCleaner
    {
        /// <summary>
        /// Files whose last-access time is earlier than the current time minus this span are
        /// deleted.
        /// </summary>
        private static readonly TimeSpan unusedCacheFileLifetime = TimeSpan.FromDays(30);

        private readonly string cacheFolderPath;
        private readonly string cacheFileSearchPattern;



        // use separate object because "type" object can be used by application code
        private static readonly object cleanupStartSyncRoot = new object();
        private static bool cleanupStarted;

        public DirectorySchemaCacheCleaner(string cacheFolderPath, string cacheFileExtension)
        {
            this.cacheFolderPath = cacheFolderPath;
            // For example, the extension ".SerializedObject" gives the pattern
            // "*.SerializedObject".
            this.cacheFileSearchPattern = "*" + cacheFileExtension;
        }

        // Deletes old cache files. Starts only once
        public void RunOnce()
        {
            // SUPPRESS 502
            lock (cleanupStartSyncRoot)
            {
                // The flag is set inside the lock before the work is queued, so two concurrent
                // callers cannot both queue a sweep.
                if (cleanupStarted)
                {
                    return;
                }

                cleanupStarted = true;
            }

            try
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // The cutoff is computed when the work item runs, not when it is queued.
                    CleanupOldFiles(DateTime.UtcNow.Subtract(unusedCacheFileLifetime));
                });
            }
            catch (Exception exception)
            {
                // SUPPRESS 502
                lock (cleanupStartSyncRoot)
                {
                    // Cleared under the same lock, so a later RunOnce can queue the sweep again.
                    cleanupStarted = false;
                }

                // SUPPRESS 101
                Logger.Log(
                    99,
                    new LogMessageOptions { Exception = exception },
                    (object)null);
            }
        }

        private void CleanupOldFiles(DateTime olderThanUtc)
        {
            try
            {
                if (!System.IO.Directory.Exists(cacheFolderPath))
                {
                    return;
                }

                foreach (var filePath in System.IO.Directory.EnumerateFiles(
                    cacheFolderPath, cacheFileSearchPattern))
                {
                    try
                    {
                        var fileInfo = new FileInfo(filePath);

                        // Skips files removed since enumeration and files accessed on or after the
                        // cutoff, so a file touched by DirectorySchemaCache within 30 days stays.
                        if (!fileInfo.Exists
                            || fileInfo.LastAccessTimeUtc >= olderThanUtc)
                        {
                            continue;
                        }

                        fileInfo.Delete();
                    }
                    catch (FileNotFoundException)
                    {
                        // file has been deleted - no error
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // ignore - directory has been deleted
                    }
                    catch (Exception exception)
                    {
                        // Any other per-file error is logged and the loop goes on to the next
                        // file.
                        LogDeleteFileException(filePath, exception);
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                // ignore - directory has been deleted
            }
            catch (Exception exception)
            {
                // SUPPRESS 101
                Logger.Log(
                    99,
                    new LogMessageOptions { Exception = exception },
                    (object)null);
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
    }
}
