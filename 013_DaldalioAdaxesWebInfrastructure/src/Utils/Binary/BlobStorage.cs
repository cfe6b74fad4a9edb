/*
 * Stores byte blobs as .dat files in one directory under the application temp-data folder, either
 * publicly under generated GUID ids or privately under hashed ids prefixed with the user's
 * ObjectSid. Public and private entry points validate arguments, map ids to file names through
 * BuildFilePath, and delegate to shared core helpers that read, write and delete. Before a write,
 * each blob is checked against a per-file cap, and private blobs are also checked against the
 * total size of that user's files. Every write stamps the file's last write time from
 * ICurrentDateTime. A startup pass and a timer delete files older than the obsolete period, so
 * ProlongPrivate keeps a blob alive by restamping it.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Strings = Daldalio.Adaxes.Web.Infrastructure.Resources.Strings;
using IBlobStorage = Daldalio.Adaxes.Web.Core.Utils.Binary.IBlobStorage;
using ICurrentDateTime = Daldalio.Adaxes.Utils.ICurrentDateTime;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils.Binary;

[ServiceRegistration(typeof(IBlobStorage), ServiceRegistrationScope.SingleInstance)]
public sealed class BlobStorage : IBlobStorage, IDisposable
{
    private const string blobStorageDirectoryName = "WebUIBlobStorage";
    private const string publicBlobPrefix = "P.";
    /// <summary>
    /// Assigned in PrepareDirectory, which runs from the constructor and again when a public write
    /// finds the directory missing.
    /// </summary>
    private string blobStorageDirectoryPath;
    private readonly ICurrentDateTime currentDateTime;
    private readonly ILogger logger;
    private readonly IDisposable cleanupTimer;
    private readonly int fileSizeLimit;
    private readonly long sizeLimitPerUser;
    private readonly TimeSpan obsoletePeriod;

    public BlobStorage(ICurrentDateTime currentDateTime, ILogger logger, ITimerFactory timerFactory)
        : this(currentDateTime, logger, timerFactory, BlobStorageSettings.Default)
    {
    }

    internal BlobStorage(ICurrentDateTime currentDateTime, ILogger logger, ITimerFactory timerFactory,
        BlobStorageSettings settings)
    {
        fileSizeLimit = settings.FileSizeLimit;
        sizeLimitPerUser = settings.SizeLimitPerUser;
        obsoletePeriod = settings.ObsoletePeriod;
        this.currentDateTime = currentDateTime;
        this.logger = logger;
        // The timer is created before the directory path is set, and CleanupObsoleteFiles returns
        // early while that path is still null.
        cleanupTimer = timerFactory.Create(CleanupObsoleteFiles, obsoletePeriod, false);
        PrepareDirectory();
    }

    public string AddPublic(byte[] data)
    {
        ExceptionHelper.ThrowIfNull(data, "data");
        EnsureSizeLimitNotExceeded(data, null);
        // The N format gives 32 hexadecimal digits with no hyphens, which passes CheckFilePath on
        // later reads and deletes.
        var id = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
        AddBlobCore(id, data, true, null);
        return id;
    }

    public byte[] GetPublic(string id)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        return GetBlobCore(id, null);
    }

    public void DeletePublic(string id)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        DeleteBlobCore(id, null);
    }

    /// <summary>
    /// Passing false for checkSizeLimit skips both the per-file and the per-user checks.
    /// </summary>
    public void AddPrivate(string id, byte[] data, bool checkSizeLimit, AuthenticatedUserAccountInfo authUser)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        ExceptionHelper.ThrowIfNull(data, "data");
        ExceptionHelper.ThrowIfNull(authUser, "authUser");

        if (checkSizeLimit)
        {
            EnsureSizeLimitNotExceeded(data, authUser);
        }

        var safeId = EnsureIdSafe(id);
        AddBlobCore(safeId, data, false, authUser);
    }

    public void ProlongPrivate(string id, AuthenticatedUserAccountInfo authUser)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        ExceptionHelper.ThrowIfNull(authUser, "authUser");

        var safeId = EnsureIdSafe(id);
        var filePath = BuildFilePath(safeId, authUser);
        // A missing blob is ignored rather than recreated.
        if (File.Exists(filePath))
        {
            var now = currentDateTime.GetNow();
            // Restamping restarts the obsolete period, so cleanup deletes the file no sooner than
            // one period after this call.
            File.SetLastWriteTime(filePath, now);
        }
    }

    public bool HasPrivate(string id, AuthenticatedUserAccountInfo authUser)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        ExceptionHelper.ThrowIfNull(authUser, "authUser");

        var safeId = EnsureIdSafe(id);
        return File.Exists(BuildFilePath(safeId, authUser));
    }

    public byte[] GetPrivate(string id, AuthenticatedUserAccountInfo authUser)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        ExceptionHelper.ThrowIfNull(authUser, "authUser");

        var safeId = EnsureIdSafe(id);
        return GetBlobCore(safeId, authUser);
    }

    public void DeletePrivate(string id, AuthenticatedUserAccountInfo authUser)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
        ExceptionHelper.ThrowIfNull(authUser, "authUser");

        var safeId = EnsureIdSafe(id);
        DeleteBlobCore(safeId, authUser);
    }

    public void Dispose()
    {
        cleanupTimer.Dispose();
    }

    public void Clear()
    {
        // Removes every file in the directory, both public ones and private ones for all users.
        var files = System.IO.Directory.EnumerateFiles(blobStorageDirectoryPath);
        foreach (var fileName in files)
        {
            File.Delete(fileName);
        }
    }

    private byte[] GetBlobCore(string id, AuthenticatedUserAccountInfo accountInfo)
    {
        byte[] blob = null;
        Exception getException = null;

        // This check runs outside the try, so a malformed id surfaces as FileNotFoundException and
        // is not turned into ItemNotFoundException.
        CheckFilePath(id);
        var filePath = BuildFilePath(id, accountInfo);
        try
        {
            blob = File.ReadAllBytes(filePath);
        }
        catch (FileNotFoundException)
        {
            throw new ItemNotFoundException(Strings.ObjectNotExist);
        }
        catch (Exception ex)
        {
            getException = ex;
        }

        if (getException != null)
        {
            logger.Error(10006, filePath, getException);
            throw getException;
        }

        return blob;
    }

    private void DeleteBlobCore(string id, AuthenticatedUserAccountInfo accountInfo)
    {
        Exception deleteException = null;

        CheckFilePath(id);
        var filePath = BuildFilePath(id, accountInfo);
        try
        {
            // File.Delete does not throw for an absent file, and other failures are only logged,
            // so a delete never fails toward the caller.
            File.Delete(filePath);
        }
        catch (Exception ex)
        {
            deleteException = ex;
        }

        if (deleteException != null)
        {
            logger.Error(10007, filePath, deleteException);
        }
    }

    private void PrepareDirectory()
    {
        var appFolder = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
        blobStorageDirectoryPath = Path.Combine(appFolder, blobStorageDirectoryName);
        try
        {
            if (!System.IO.Directory.Exists(blobStorageDirectoryPath))
            {
                System.IO.Directory.CreateDirectory(blobStorageDirectoryPath);
            }
            else
            {
                CleanupObsoleteFiles();
            }
        }
        catch (Exception ex)
        {
            appFolder = AdaxesEnvironment.GetTempApplicationDataDirectory(false);
            logger.Error(10009, appFolder, ex);
        }
    }

    private void CleanupObsoleteFiles()
    {
        if (blobStorageDirectoryPath == null)
        {
            return;
        }

        try
        {
            var fileNames = System.IO.Directory.GetFiles(blobStorageDirectoryPath);
            // Failed files are keyed case-insensitively by path, so each is reported once in a
            // single aggregated warning.
            var errors = new Dictionary<string, Exception>(fileNames.Length, StringComparer.OrdinalIgnoreCase);
            var now = currentDateTime.GetNow();
            foreach (var fileName in fileNames)
            {
                try
                {
                    // For example, with the default ten-minute period, a file last written at
                    // 12:00 is deleted by the first run after 12:10. A file that fails is
                    // recorded, and the loop continues with the next one.
                    if (File.GetLastWriteTime(fileName).Add(obsoletePeriod) < now)
                    {
                        File.Delete(fileName);
                    }
                }
                catch (Exception ex)
                {
                    errors[fileName] = ex;
                }
            }

            if (errors.Count > 0)
            {
                var errorsList = new StringBuilder();
                foreach (var kvp in errors)
                {
                    errorsList.AppendLine();
                    errorsList.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", kvp.Key, kvp.Value.Message);
                }

                logger.Warning(10010, errorsList);
            }
        }
        catch (Exception ex)
        {
            // Failures to list the directory are only logged, so this method does not throw to the
            // timer or to PrepareDirectory.
            logger.Warning(10010, ex);
        }
    }

    private void AddBlobCore(string id, byte[] data, bool allowCreateFolder, AuthenticatedUserAccountInfo accountInfo)
    {
        var filePath = BuildFilePath(id, accountInfo);
        try
        {
            File.WriteAllBytes(filePath, data);
            var now = currentDateTime.GetNow();
            // The stamp comes from ICurrentDateTime, so cleanup compares file age against the same
            // clock that wrote it.
            File.SetLastWriteTime(filePath, now);
        }
        catch (DirectoryNotFoundException ex)
        {
            // The retry passes false, so the directory is rebuilt at most once. A second
            // DirectoryNotFoundException is logged and rethrown.
            if (allowCreateFolder)
            {
                PrepareDirectory();
                AddBlobCore(id, data, false, accountInfo);
            }
            else
            {
                logger.Error(10007, filePath, ex);
                throw;
            }
        }
        catch (Exception ex)
        {
            logger.Error(10007, filePath, ex);
            throw;
        }
    }

    private void EnsureSizeLimitNotExceeded(byte[] data, AuthenticatedUserAccountInfo accountInfo)
    {
        if (data.Length > fileSizeLimit)
        {
            throw new SizeLimitExceededException();
        }

        if (accountInfo != null)
        {
            var dirInfo = new DirectoryInfo(blobStorageDirectoryPath);
            // Every file of this user is matched by its ObjectSid prefix, and the incoming data
            // length is added to their total.
            var existingFiles = dirInfo.EnumerateFiles(accountInfo.ObjectSid + ".*.dat");
            long existingSize = data.Length;
            
            foreach (var existingFile in existingFiles)
            {
                existingSize += existingFile.Length;
            }

            // For example, with the defaults, 9.5 GiB already stored plus a 1 GiB blob gives 10.5
            // GiB, which is above the 10 GiB cap, so the write is refused. Public blobs skip this
            // total.
            if (existingSize > sizeLimitPerUser)
            {
                throw new SizeLimitExceededException();
            }
        }
    }

    private string BuildFilePath(string blobId, AuthenticatedUserAccountInfo accountInfo)
    {
        // For example, public id abc becomes P.abc.dat, and private id 123 for a user whose
        // ObjectSid is S becomes S.123.dat.
        var fileName = (accountInfo == null ? publicBlobPrefix : accountInfo.ObjectSid + ".") + blobId + ".dat";
        return Path.Combine(blobStorageDirectoryPath, fileName);
    }

    private static void CheckFilePath(string blobId)
    {
        // An id longer than 32 characters, or one holding anything but ASCII letters and digits,
        // is rejected before any path is built. This keeps separators and dots out of the file
        // name.
        if (blobId.Length > 32)
        {
            throw new FileNotFoundException();
        }

        foreach (var symbol in blobId)
        {
            if (!char.IsAsciiLetterOrDigit(symbol))
            {
                throw new FileNotFoundException();
            }
        }
    }

    private string EnsureIdSafe(string id)
    {
        // Casting the signed hash to ulong gives a decimal string of at most 20 digits, so it
        // always passes CheckFilePath. For example, -1 becomes 18446744073709551615.
        return ((ulong)Fnv64.GetHash(id)).ToString(CultureInfo.InvariantCulture);
    }
}

internal class BlobStorageSettings
{
    /// <summary>
    /// 1073741824 bytes is 1 GiB per file, and 10737418240 is 10 GiB per user in total. Files
    /// expire ten minutes after their last write.
    /// </summary>
    public static BlobStorageSettings Default { get; } = new BlobStorageSettings
    {
        FileSizeLimit = 1073741824,
        SizeLimitPerUser = 10737418240L,
        ObsoletePeriod = TimeSpan.FromMinutes(10),
    };

    public int FileSizeLimit { get; set; }
    public long SizeLimitPerUser { get; set; }
    public TimeSpan ObsoletePeriod { get; set; }
}
