/*
 * Stores each list view state as a binary-serialized file named from its state id, in a folder
 * under the temp application data directory, and reads it back. The constructor prepares the
 * folder once and deletes files not accessed for thirty days. If that fails, the path stays null
 * and load and save quietly do nothing. Loads and saves for the same id run one at a time through
 * a per-id lock object that the nested Synchronizer adds to and removes from a shared map. File
 * errors are logged as warnings rather than thrown, and a save that finds the folder gone
 * recreates it and retries once.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.State;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Remoting.Serialization.Binary;
using Daldalio.Serialization.Formatters.Binary;

/// <summary>
/// Realization of <see cref="IListViewStatePersiter"/>.
/// </summary>
[ServiceRegistration(typeof(IListViewStatePersiter), ServiceRegistrationScope.SingleInstance)]
public class ListViewStatePersiter : IListViewStatePersiter
{
    /// <summary>
    /// Compared with each file's last access time in CleanupObsoleteFiles. Both load and save touch
    /// the file, so states still in use stay newer than this.
    /// </summary>
    private static readonly TimeSpan FilesObsoletePeriod = TimeSpan.FromDays(30); // 30 days

    private const string StorageDirectoryName = "WebUIListView";

    /// <summary>
    /// Maps a state id to the lock object of the caller currently working on it. Keys ignore case,
    /// so ids that differ only in case wait on each other.
    /// </summary>
    private readonly Dictionary<string, object> syncMap = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Null means there is no usable folder, and LoadState and SaveStateCore then return at once.
    /// PrepareDirectory sets it, and a save that finds the folder missing sets it again.
    /// </summary>
    private string storageDirectoryPath;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="ListViewStatePersiter"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public ListViewStatePersiter(ILogger logger)
    {
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        this.logger = logger;
        this.PrepareDirectory();
    }

    /// <summary>
    /// Loads the state. Returns null if no state exists.
    /// </summary>
    /// <param name="stateId">The state identifier.</param>
    /// <returns>The object that represents the state.</returns>
    public object LoadState(string stateId)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(stateId, nameof(stateId));

        if (string.IsNullOrEmpty(this.storageDirectoryPath))
        {
            return null;
        }

        // Blocks until no other load or save for this id is running; the using block releases it
        // for the next waiter.
        using (new Synchronizer(this.syncMap, stateId))
        {
            var filePath = this.BuildFilePath(stateId);

            try
            {
                // A missing file is the normal case for a state never saved, so null is returned
                // without a warning.
                if (!File.Exists(filePath))
                {
                    return null;
                }

                object stateData;

                using (Stream stream = File.OpenRead(filePath))
                {
                    stateData = new BinaryFormatter().Safe().Deserialize(stream);
                }

                // Refreshing the access time after a successful read keeps this file out of the
                // thirty-day cleanup.
                TouchFile(filePath);
                return stateData;
            }
            catch (Exception exception)
            {
                // Any failure, including a file that no longer deserializes, is logged and treated
                // as no state, so the caller starts empty.
                this.logger.Warning(10006, filePath, exception);

                return null;
            }
        }
    }

    /// <summary>
    /// Saves the state. Null is accepted as <paramref name="stateData"/>.
    /// </summary>
    /// <param name="stateId">The state identifier.</param>
    /// <param name="stateData">The state data.</param>
    public void SaveState(string stateId, object stateData)
    {
        // Passing true allows one attempt to recreate a folder that has disappeared.
        this.SaveStateCore(stateId, stateData, true);
    }

    /// <summary>
    /// Build the storage file path.
    /// </summary>
    /// <param name="storageId">The storage id.</param>
    /// <returns>The path to the file.</returns>
    private string BuildFilePath(string storageId)
    {
        return Path.Combine(this.storageDirectoryPath, storageId + ".dat");
    }

    /// <summary>
    /// Prepares the state directory.
    /// </summary>
    private void PrepareDirectory()
    {
        // Cleared first so that a failure anywhere below leaves load and save disabled instead of
        // pointing at an old folder.
        this.storageDirectoryPath = null;

        try
        {
            string tempDirectory = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
            string thisTempDirectory = Path.Combine(tempDirectory, StorageDirectoryName);

            try
            {
                // Cleanup runs only on a folder that already existed, since a newly created one
                // holds no files.
                if (!Directory.Exists(thisTempDirectory))
                {
                    Directory.CreateDirectory(thisTempDirectory);
                }
                else
                {
                    this.CleanupObsoleteFiles(thisTempDirectory);
                }

                this.storageDirectoryPath = thisTempDirectory;
            }
            catch (Exception exception)
            {
                this.logger.Warning(10009, thisTempDirectory, exception);
            }
        }
        catch (Exception exception)
        {
            // Reached when looking up the base temp directory itself fails. The path is requested
            // again with false only to put it in the log message.
            this.logger.Warning(
                10009,
                AdaxesEnvironment.GetTempApplicationDataDirectory(false),
                exception);
        }
    }

    /// <summary>
    /// Removes the obsolete files in the given directory.
    /// </summary>
    /// <param name="directoryPath">The directory path.</param>
    private void CleanupObsoleteFiles(string directoryPath)
    {
        try
        {
            var filePaths = Directory.GetFiles(directoryPath);
            Dictionary<string, Exception> errorByPathMap
                = new Dictionary<string, Exception>(filePaths.Length, StringComparer.OrdinalIgnoreCase);

            foreach (var filePath in filePaths)
            {
                try
                {
                    // Example: a file last accessed 31 days ago gives a time one day in the past
                    // and is deleted, while one accessed 29 days ago is kept.
                    if (File.GetLastAccessTime(filePath).Add(FilesObsoletePeriod) < DateTime.Now)
                    {
                        File.Delete(filePath);
                    }
                }
                catch (Exception exception)
                {
                    // Collecting each file's failure lets one locked file not stop cleanup of the
                    // rest, and all failures are reported in a single warning.
                    errorByPathMap[filePath] = exception;
                }
            }

            if (errorByPathMap.Count > 0)
            {
                StringBuilder errorMessage = new StringBuilder();

                foreach (var errorPair in errorByPathMap)
                {
                    errorMessage.AppendLine();
                    errorMessage.AppendFormat(
                            System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", errorPair.Key, errorPair.Value.Message);
                }

                this.logger.Warning(10008, errorMessage);
            }
        }
        catch (Exception exception)
        {
            this.logger.Warning(10008, exception);
        }
    }

    /// <summary>
    /// Saves the state. Null is accepted as <paramref name="stateData"/>.
    /// </summary>
    /// <param name="stateId">The state identifier.</param>
    /// <param name="stateData">The state data.</param>
    /// <param name="allowCreateFolder">if set to <c>true</c>, then try to create the folder.</param>
    private void SaveStateCore(string stateId, object stateData, bool allowCreateFolder)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(stateId, nameof(stateId));

        if (string.IsNullOrEmpty(this.storageDirectoryPath))
        {
            return;
        }

        bool directoryNotFound = false;

        using (new Synchronizer(this.syncMap, stateId))
        {
            var filePath = this.BuildFilePath(stateId);

            try
            {
                // Null data means there is nothing to keep, so the file is removed;
                // ListViewState.Flush passes null once no groups are collapsed.
                if (stateData == null)
                {
                    File.Delete(filePath);
                }
                else
                {
                    using (Stream stream = File.OpenWrite(filePath))
                    {
                        new BinaryFormatter().Safe().Serialize(stream, stateData);
                    }

                    TouchFile(filePath);
                }
            }
            catch (DirectoryNotFoundException exception)
            {
                // Only a missing folder is flagged for the retry below; other errors are just
                // logged.
                directoryNotFound = true;
                this.logger.Warning(10007, filePath, exception);
            }
            catch (Exception exception)
            {
                this.logger.Warning(10007, filePath, exception);
            }
        }

        // The retry runs after the using block, so this id's lock is released before the recursive
        // call takes it again. Passing false stops a second retry if the folder still cannot be
        // used.
        if (directoryNotFound && allowCreateFolder)
        {
            this.PrepareDirectory();
            bool retryProhibited = false;
            this.SaveStateCore(stateId, stateData, retryProhibited);
        }
    }

    /// <summary>
    /// Updates the last access time of the file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    private static void TouchFile(string filePath)
    {
        try
        {
            // A failed touch is ignored because it only affects when cleanup removes the file.
            File.SetLastAccessTime(filePath, DateTime.Now);
        }
        catch (Exception)
        {
            // there is no problem
        }
    }

    /// <summary>
    /// Part to work with <see cref="ListViewStatePersiter.syncMap"/>.
    /// </summary>
    private sealed class Synchronizer : IDisposable
    {
        private readonly Dictionary<string, object> syncMap;
        private readonly string stateId;
        /// <summary>
        /// The object this instance placed in the map. The constructor returns only once it is set,
        /// which means this instance owns the id.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="Synchronizer"/> class.
        /// </summary>
        /// <param name="syncMap">The synchronize map.</param>
        /// <param name="stateId">The state identifier.</param>
        public Synchronizer(Dictionary<string, object> syncMap, string stateId)
        {
            this.syncMap = syncMap;
            this.stateId = stateId;

            // Each pass either claims the id with a new object when no one holds it, or waits on
            // the current owner's object and then tries again.
            while (this.syncRoot == null)
            {
                object currentSyncRoot;

                lock (this.syncMap)
                {
                    if (!syncMap.TryGetValue(stateId, out currentSyncRoot))
                    {
                        this.syncRoot = new object();
                        syncMap.Add(stateId, this.syncRoot);
                    }
                }

                if (currentSyncRoot != null)
                {
                    // The map is checked again under the owner's lock. If the owner disposed
                    // between the map lock and this one, its PulseAll has already happened and
                    // waiting would never end, so the loop simply retries.
                    lock (currentSyncRoot)
                    {
                        object stillHeldSyncRoot;
                        bool stillHeld;

                        lock (this.syncMap)
                        {
                            stillHeld = syncMap.TryGetValue(stateId, out stillHeldSyncRoot)
                                && stillHeldSyncRoot == currentSyncRoot;
                        }

                        if (stillHeld)
                        {
                            // Wait releases the owner's lock until Dispose pulses it. All woken
                            // waiters then race for the map entry, and only one of them wins.
                            Monitor.Wait(currentSyncRoot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            object currentSyncRoot;

            lock (this.syncMap)
            {
                syncMap.TryGetValue(this.stateId, out currentSyncRoot);
                // The entry is removed only while it is still this instance's object, so another
                // owner's entry is never dropped.
                if (this.syncRoot == currentSyncRoot)
                {
                    syncMap.Remove(this.stateId);
                }
            }

            // Pulsing after removal means woken waiters find the id free. Taking the lock is
            // needed because PulseAll requires holding the monitor.
            lock (this.syncRoot)
            {
                Monitor.PulseAll(this.syncRoot);
            }
        }
    }
}
