/*
 * Builds a suggested backup path by taking the folder of the last backup file stored in an
 * application registry value and joining it with a given file name. It falls back to the user's
 * Documents folder when nothing usable is stored. For example, a stored "D:\Backups\old.bak" and
 * the name "new.bak" give "D:\Backups\new.bak".
 */
using System;
using System.IO;

namespace Daldalio.Adaxes.WinForms.Common.Utils;

public static class BackupFileNameHelper
{
    private const string registryKey = "RecentBackupFileName";

    public static string GetRecentBackupFileName(string defaultFileName)
    {
        string? dir = null;
        // Any exception from reading or casting the stored value is swallowed and leaves dir null,
        // so the default folder is used.
        try
        {
            dir = Path.GetDirectoryName((string)RegistryHelper.GetApplicationRegistryValue(registryKey));
        }
        catch
        {
        }
        if (string.IsNullOrEmpty(dir))
        {
            dir = DefaultDirectory;
        }
        return Path.Combine(dir, defaultFileName);
    }

    public static void SetRecentBackupFileName(string backupFileName)
    {
        RegistryHelper.SetApplicationRegistryValue(
            registryKey,
            backupFileName,
            Microsoft.Win32.RegistryValueKind.String);
    }

    public static string DefaultDirectory
    {
        get
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }
    }

    public static string? RecentRestoreFileName
    {
        get
        {
            return (string)RegistryHelper.GetApplicationRegistryValue(registryKey);
        }
    }
}
