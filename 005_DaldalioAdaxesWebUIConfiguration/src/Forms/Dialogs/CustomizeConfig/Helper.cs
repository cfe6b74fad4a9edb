/*
 * Static helpers that manage web interface configurations both on disk and as IIS virtual
 * directories. GetConfigInfos reads the configuration list from the
 * WebInterfaceConfigurationManager singleton and marks an entry as standard when its type matches
 * a WebInterfaceConfigurationType name, ignoring case. AddConfig copies a source folder into temp
 * storage and swaps it into the configuration path. It then re-initializes the manager, creates
 * the virtual directory and restores settings from the source's Web.config. RemoveConfig removes
 * the virtual directory before deleting the folder.
 */
using ConfigurationManager = Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager;
using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using Daldalio.Adaxes.Web.UI.Configuration.Resources;
    using Daldalio.Adaxes.Web.UI.Configuration.Settings;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils;

    internal class Helper
    {
        /// <summary>
        /// Case-insensitive comparer for matching configuration types against the standard enum
        /// names.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Invariant culture, used when formatting the restore failure message.
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

        /// <summary>
        /// Enum member names, read once; a configuration whose type equals one of them, ignoring
        /// case, is reported as standard.
        /// </summary>
        private static readonly string[] standardNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));

        public static void RemoveConfig(string configurationType)
        {
            // A null or empty type returns without touching IIS or the disk.
            if (string.IsNullOrEmpty(configurationType))
            {
                return;
            }

            string filePath = WebInterfaceConfigurationManager.GetConfigurationPath(configurationType);

            // The virtual directory that points at the folder is removed before the folder itself
            // is deleted.
            AuthSettingIISHelper.RemoveVDir(filePath);

            try
            {
                Directory.Delete(filePath, true);
            }
            catch
            {
                // After a first failure, deletion is tried once more; a second failure is dropped,
                // so the method returns normally even if the folder remains.
                try
                {
                    Directory.Delete(filePath, true);
                }
                catch {}
            }
        }

        public static ConfigInfoItem[] GetConfigInfos()
        {
            WebInterfaceConfigurationManager mgr = WebInterfaceConfigurationManager.Instance;
            // The configurations are copied into an array so that its length can size the result
            // list.
            WebInterfaceConfiguration[] confs = mgr.Configurations.ToArray();

            List<ConfigInfoItem> confItems = new List<ConfigInfoItem>(confs.Length);
            foreach (var conf in confs)
            {
                confItems.Add(new ConfigInfoItem
                {
                    Type = conf.ConfigurationType,
                    Title = conf.Title,
                    IsStandard = standardNames.Contains(conf.ConfigurationType, cmp),
                });
            }

            return confItems.ToArray();
        }

        public static bool IsConfigVDirExists(long siteId, string configType)
        {
            // Existence is checked by the virtual directory name derived from the type, on the
            // given IIS site.
            string vdirName = AuthSettingIISHelper.GetAdaxesVDirName(configType);
            bool exists = AuthSettingIISHelper.IsVDirNameExists(siteId, vdirName);
            return exists;
        }

        internal static string GetPreventingFilePath(string folderName)
        {
            var preventingFilesDir = WebInterfaceConfigurationManager.WebInterfaceDirectory;
            string filePath = Path.Combine(preventingFilesDir, folderName);
            // Returns the path only when a file of that name exists directly in the web interface
            // directory; otherwise returns null.
            if (File.Exists(filePath))
            {
                return filePath;
            }
            return null;
        }

        internal static void AddConfig(string confType, string vdirNameOverride, long siteId, string basePath, RunMode runMode)
        {
            // The source is staged in a new, uniquely named folder under the system temp path, so
            // the swap below moves one complete folder.
            DirectoryInfo newConfigTempCopyDir = Directory.CreateDirectory(
                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            string newConfigPathForAdd = newConfigTempCopyDir.FullName;

            foreach (string dirPath in Directory.GetDirectories(basePath, "*", SearchOption.AllDirectories))
            {
                // Each target path replaces the basePath text with the temp folder path; for
                // example, C:\src\a\b with basePath C:\src becomes <temp>\a\b.
                string newDirPath = dirPath.Replace(basePath, newConfigPathForAdd);
                if (!Directory.Exists(newDirPath))
                {
                    // A failure to create a directory is ignored, so copying any file beneath that
                    // directory fails below.
                    try
                    {
                        Directory.CreateDirectory(newDirPath);
                    }
                    catch {}
                }
            }

            foreach (string sourceFilePath in Directory.GetFiles(basePath, "*.*", SearchOption.AllDirectories))
            {
                string newFilePath = sourceFilePath.Replace(basePath, newConfigPathForAdd);
                File.Copy(sourceFilePath, newFilePath, true);
            }

            string oldConfigPath = WebInterfaceConfigurationManager.GetConfigurationPath(confType);

            // Only the path is chosen here; the folder comes into being when the current
            // configuration is moved to it.
            string tempOldConfigPath = Path.Combine(
                Path.GetTempPath(),
                Guid.NewGuid().ToString("N"));

            bool replaced = false;
            try
            {
                // The old configuration is set aside first so that it can be moved back if the
                // swap fails.
                ConfigurationManager.FileOperations.SafeMove(oldConfigPath, tempOldConfigPath);
                ConfigurationManager.FileOperations.SafeMove(newConfigTempCopyDir.FullName, oldConfigPath);
                DirectoryInfo dirInfo = new DirectoryInfo(oldConfigPath);
                DirectorySecurity dirSec = dirInfo.GetAccessControl();
                // Turning protection off lets the moved folder inherit access rules from its new
                // parent folder.
                dirSec.SetAccessRuleProtection(false, false);
                dirInfo.SetAccessControl(dirSec);
                replaced = true;

            }
            catch
            {
                // Rollback runs only if the old configuration was actually moved aside: the partly
                // placed new folder is deleted, the old one is moved back, and the original
                // exception is rethrown.
                if (Directory.Exists(tempOldConfigPath))
                {
                    ConfigurationManager.FileOperations.SafeDelete(oldConfigPath);
                    ConfigurationManager.FileOperations.SafeMove(tempOldConfigPath, oldConfigPath);
                }
                throw;
            }
            finally
            {
                // The set-aside old configuration is discarded only once the replacement succeeded.
                if (replaced)
                {
                    ConfigurationManager.FileOperations.SafeDelete(tempOldConfigPath);
                }
            }

            // The manager is re-initialized once the new folder is in place, and then the virtual
            // directory is created for it.
            WebInterfaceConfigurationManager.Instance.Initialize(true);
            AuthSettingIISHelper.CreateVDir(siteId, oldConfigPath, confType, vdirNameOverride, basePath);

            WebInterfaceConfigurationManager mgr = WebInterfaceConfigurationManager.Instance;
            string defaultConfigFilePath = Path.Combine(basePath, "Web.config");
            // Settings are restored from the Web.config at the root of the source folder; a false
            // result is turned into an InvalidOperationException naming the type.
            bool ok = ConfigurationManager.Restore.RestoreConfiguration(mgr, confType, defaultConfigFilePath, runMode);
            if (!ok)
            {
                string message = string.Format(ic, Strings.RestoreFailedInitializationTemplate, confType);
                throw new InvalidOperationException(message);
            }
        }
    }
}
