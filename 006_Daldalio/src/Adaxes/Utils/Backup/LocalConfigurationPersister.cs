/*
 * Backs up and restores the service's executable configuration in two local directories, one under
 * the per-user temporary application data folder and one under the common application data folder.
 * SaveData clears and recreates both directories, then has every registered persister write its
 * files. LoadData passes whichever directories exist to every persister, and each persister
 * decides what to restore. The directory paths reach the persisters through a StoringContext,
 * where a null path means that directory is missing or unusable. The one persister here writes a
 * plain copy to the shared folder and a DPAPI-protected copy to the user folder.
 */
using System;
using System.IO;
using System.Configuration;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Utils.Backup
{
  using Directory = System.IO.Directory;

  internal abstract class LocalConfigurationPersister
  {
    #region Constants
    private const string LocalConfigurationStoreDirectoryName = "LocalConfigBackup";
    #endregion

    #region Private Fields
    /// <summary>
    /// Persisters run in array order from both LoadData and SaveData, so adding a type here makes
    /// both methods run it.
    /// </summary>
    private static readonly LocalConfigurationPersister[] persisters = [
      new ServiceConfigurationFilePersiter(),
    ];
    #endregion

    #region Abstract Methods
    protected abstract void LoadData(StoringContext context);
    protected abstract void SaveData(StoringContext context);
    #endregion

    #region Private Properties
    private static string CurrentUserDirectoryPath
    {
      get
      {
        return Path.Combine(AdaxesEnvironment.GetTempApplicationDataDirectory(true), LocalConfigurationStoreDirectoryName);
      }
    }

    private static string AllUsersDirectoryPath
    {
      get
      {
        return Path.Combine(AdaxesEnvironment.GetCommonApplicationDataDirectory(), LocalConfigurationStoreDirectoryName);
      }
    }
    #endregion

    #region Public Methods
    public static void LoadData()
    {
      string allUsersDirectory = AllUsersDirectoryPath;
      if (!Directory.Exists(allUsersDirectory))
      {
        allUsersDirectory = null;
      }

      string currentUserDirectory = CurrentUserDirectoryPath;
      if (!Directory.Exists(currentUserDirectory))
      {
        currentUserDirectory = null;
      }

      // With neither directory present there is nothing to restore, so LoadData never calls
      // persisters with an all-null context.
      if (string.IsNullOrEmpty(allUsersDirectory) && string.IsNullOrEmpty(currentUserDirectory))
      {
        return;
      }

      StoringContext context = new(currentUserDirectory, allUsersDirectory);

      foreach (LocalConfigurationPersister persister in persisters)
      {
        persister.LoadData(context);
      }
    }

    public static void SaveData()
    {
      string allUsersDirectory = AllUsersDirectoryPath;
      // A failure to clear or create the shared directory only nulls its path, and persisters then
      // skip it. The per-user directory below has no such guard, so its errors propagate to the
      // caller.
      try
      {
        if (Directory.Exists(allUsersDirectory))
        {
          // Deleting first removes files left by earlier saves. Each file's creation time then
          // reflects this save, which the load step compares to pick the newer copy.
          Directory.Delete(allUsersDirectory, recursive: true);
        }

        Directory.CreateDirectory(allUsersDirectory);
      }
      catch (Exception)
      {
        allUsersDirectory = null; // We have no access to ProgrammData folder
      }

      string currentUserDirectory = CurrentUserDirectoryPath;

      if (Directory.Exists(currentUserDirectory))
      {
        Directory.Delete(currentUserDirectory, recursive: true);
      }
      Directory.CreateDirectory(currentUserDirectory);

      StoringContext context = new(currentUserDirectory, allUsersDirectory);

      foreach (var persister in persisters)
      {
        persister.SaveData(context);
      }
    }
    #endregion

    #region Nested Types
    /// <summary>
    /// Immutable pair of directory paths handed to each persister; either may be null when that
    /// directory is missing or unusable.
    /// </summary>
    protected class StoringContext(string currentUserDirectoryPath, string allUsersDirectoryPath)
    {
      #region Private Fields
      private readonly string currentUserDirectoryPath = currentUserDirectoryPath;
      private readonly string allUsersDirectoryPath = allUsersDirectoryPath;
      #endregion

      #region Public Properties
      public string CurrentUserDirectoryPath => currentUserDirectoryPath;
      public string AllUsersDirectoryPath => allUsersDirectoryPath;
      #endregion
    }

    private class ServiceConfigurationFilePersiter : LocalConfigurationPersister
    {
      #region Constants
      private const string fileName = "ServiceConfig.data";
      #endregion

      #region Private Fields
      /// <summary>
      /// Passed to both Protect and Unprotect; the two calls must use the same bytes or decryption
      /// fails.
      /// </summary>
      private static readonly byte[] aditionalEntropy = [0, 0, 0, 0, 0, 0];
      #endregion

      #region Protected Methods

      protected override void LoadData(StoringContext context)
      {
        string allUsersPath = null;
        string currenntUserPath = null;

        if (!string.IsNullOrEmpty(context.AllUsersDirectoryPath))
        {
          allUsersPath = Path.Combine(context.AllUsersDirectoryPath, fileName);
          if (!File.Exists(allUsersPath))
          {
            allUsersPath = null;
          }
        }

        if (!string.IsNullOrEmpty(context.CurrentUserDirectoryPath))
        {
          currenntUserPath = Path.Combine(context.CurrentUserDirectoryPath, fileName);
          if (!File.Exists(currenntUserPath))
          {
            currenntUserPath = null;
          }
        }

        // When both copies exist, the one with the later creation time wins, and equal times
        // favour the user copy because the test is strict. Example: a shared file created at 10:05
        // and a user file created at 10:00 loads the shared, unencrypted copy.
        if (!string.IsNullOrEmpty(allUsersPath) && !string.IsNullOrEmpty(currenntUserPath))
        {
          if (File.GetCreationTime(allUsersPath) > File.GetCreationTime(currenntUserPath))
          {
            LoadConfigurationFile(allUsersPath, false);
          }
          else
          {
            LoadConfigurationFile(currenntUserPath, true);
          }
        }
        else if (!string.IsNullOrEmpty(allUsersPath))
        {
          LoadConfigurationFile(allUsersPath, false);
        }
        else if (!string.IsNullOrEmpty(currenntUserPath))
        {
          LoadConfigurationFile(currenntUserPath, true);
        }
      }

      protected override void SaveData(StoringContext context)
      {
        if (!string.IsNullOrEmpty(context.AllUsersDirectoryPath))
        {
          SaveConfigurationFile(Path.Combine(context.AllUsersDirectoryPath, fileName), false);
        }

        // The user copy is written on every save and passes true, so it is the copy saved with
        // passwords and protected for the current Windows user.
        SaveConfigurationFile(Path.Combine(context.CurrentUserDirectoryPath, fileName), true);
      }
      #endregion

      #region Private Methods
      private static void LoadConfigurationFile(string filePath, bool isFileEncrypted)
      {
        byte[] data = File.ReadAllBytes(filePath);
        if (isFileEncrypted)
        {
          // Only the per-user copy is protected, and DPAPI with CurrentUser scope can unprotect it
          // only under the account that protected it.
          data = ProtectedData.Unprotect(data, aditionalEntropy, DataProtectionScope.CurrentUser);
        }

        XmlSerializer serializer = new(typeof(ServiceConfigHolder));
        ServiceConfigHolder holder;

        using (MemoryStream stream = new(data))
        using (XmlReader reader = XmlReader.Create(stream))
        {
          holder = (ServiceConfigHolder)serializer.Deserialize(reader);
        }

        // The deserialized holder is applied to the running executable's own configuration, not a
        // per-user one.
        System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        holder.SaveTo(config);
      }

      private static void SaveConfigurationFile(string filePath, bool savePasswords)
      {
        System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        ServiceConfigHolder holder = new();
        // The same flag decides whether LoadFrom is asked to include passwords and whether the
        // bytes are protected below.
        holder.LoadFrom(config, savePasswords);

        XmlSerializer serializer = new(typeof(ServiceConfigHolder));

        byte[] data;

        using (MemoryStream stream = new())
        {
          serializer.Serialize(stream, holder);
          data = stream.ToArray();
        }

        if (savePasswords)
        {
          data = ProtectedData.Protect(data, aditionalEntropy, DataProtectionScope.CurrentUser);
        }

        File.WriteAllBytes(filePath, data);
      }
      #endregion
    }
    #endregion
  }
}
