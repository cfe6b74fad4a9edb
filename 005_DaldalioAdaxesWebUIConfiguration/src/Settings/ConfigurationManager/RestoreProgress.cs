/*
 * Restores Web Interface configurations from a backup folder and reports progress through a
 * delegate that is passed 10 at each finished step. The item-based RestoreConfiguration is the
 * entry point. It first calls PrepareAbsentConfig, which makes sure the destination configuration
 * exists and calls AddConfig to deploy the sample folder when it does not. It then swaps the
 * destination folder's files, and both paths end in the manager-based RestoreConfiguration, which
 * reloads Web.config from the backup and saves the result. FillMap separately builds the list of
 * map items that a restore works from.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// Supports <see cref="WebInterfaceConfigurationManager"/> backup and restore operations with
    /// optional progress reporting.
    /// </summary>
    /// <remarks>
    /// The restore methods consist of several steps, each prepared for progress reporting, so that
    /// the user interface may inform about the progress of a restore operation, e.g. display
    /// progress bar.
    /// To support this, <see cref="PercentsReportDelegate"/> delegate must be supplied when calling
    /// the restore methods.  This delegate must know how to show a progress for a particular
    /// Web Interface. User interface usually creates a special dialog like
    /// Add New Web Interface Wizard or Restore Progress Dialog to handle the progress.
    /// </remarks>
    internal static class RestoreProgress
    {
        /// <summary>
        /// Every call in this class passes 10, once per finished step, so a receiver that adds them
        /// up gets the overall progress.
        /// </summary>
        internal delegate void PercentsReportDelegate(int percents);

        /// <summary>
        /// Culture used for most exception messages built from resource templates here; the
        /// site-not-found and autologon messages use CurrentCulture instead.
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

        /// <summary>
        /// Used by FillMap's Union so that configuration ids differing only in case are counted
        /// once.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// No-op delegate put in place whenever a caller passes null, so the steps can call
        /// reportDelegate without checking it.
        /// </summary>
        internal static PercentsReportDelegate VoidReport = _ => { };

        /// <summary>
        /// Makes sure the destination configuration item.DstId exists before files are restored
        /// into it. If it exists, only its virtual directory is handled. If it does not, the site
        /// and virtual directory name may be taken from the backup's BackupInfo and the
        /// configuration is created from the sample folder. item is changed in place, so the caller
        /// sees the resolved DstSiteId and SrcVDirName.
        /// </summary>
        private static void PrepareAbsentConfig(ConfigurationTypeMapItem item, string backupFolder,
            string sampleFolder, PercentsReportDelegate reportDelegate)
        {
            if (reportDelegate == null)
                reportDelegate = VoidReport;

            var wimanager = WebInterfaceConfigurationManager.Instance;
            var templatePath = Path.Combine(backupFolder, item.SrcId);
            // The backup must hold a subfolder named after SrcId; without it the call stops before
            // anything at the destination is touched.
            if (!Directory.Exists(templatePath))
                throw new InvalidOperationException(
                    string.Format(ic, Strings.WizardCouldntFindConfigurationTemplate, item.SrcId));

            var webInterfaceConfig = wimanager.GetConfiguration(item.DstId);
            if (webInterfaceConfig != null)
            {
                // The name is the mapped source name, else the configuration type; when the
                // existing folder already belongs to DstSiteId, the name it has there replaces
                // both.
                var vDirName = item.SrcVDirName;
                if (String.IsNullOrEmpty(vDirName))
                    vDirName = webInterfaceConfig.ConfigurationType;
                var folderPath = webInterfaceConfig.GetFolderPath();
                var folderSiteId = AuthSettingIISHelper.GetSiteId(folderPath);
                if (folderSiteId == item.DstSiteId)
                    vDirName = AuthSettingIISHelper.GetVDirName(folderPath);
                // A folder that is the root of its site gets no virtual directory; otherwise one
                // is created on the destination site with item.SrcVDirName passed as the override.
                if (!AuthSettingIISHelper.IsSiteRoot(folderPath,folderSiteId))
                    AuthSettingIISHelper.CreateVDir(item.DstSiteId, folderPath, vDirName, item.SrcVDirName, null);
            }
            else
            {
                // A negative DstSiteId means no target site was chosen, so the site and virtual
                // directory name are read from the backup's ConfigSiteMap entry for SrcId; with no
                // such entry the restore is rejected.
                if (item.DstSiteId < 0)
                {
                    var bkpInfo = BackupInfo.LoadBackupInfo(backupFolder);
                    if (bkpInfo != null && bkpInfo.ConfigSiteMap.ContainsKey(item.SrcId))
                    {
                        var tKey = bkpInfo.ConfigSiteMap[item.SrcId];
                        item.DstSiteId = tKey.Item1;
                        item.SrcVDirName = tKey.Item2;
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.RestoreFailedSiteNotFoundTemplate, item.SrcId, item.DstSiteId));    
                    }
                }
                // Reinitializing afterwards lets the following GetConfiguration(item.DstId) find
                // the configuration that was just added.
                AddConfig(item.DstId, item.SrcVDirName, item.DstSiteId, sampleFolder, reportDelegate);
                WebInterfaceConfigurationManager.Instance.Initialize(true);
                webInterfaceConfig = wimanager.GetConfiguration(item.DstId);
            }
        }

        /// <summary>
        /// Creates or replaces the folder for confType with a copy of basePath, registers its
        /// virtual directory on siteId, then applies basePath's Web.config through
        /// RestoreConfiguration and throws if that returns false. The nested restore's progress
        /// goes to reportDelegate.
        /// </summary>
        internal static void AddConfig(string confType, string vdirNameOverride, long siteId, string basePath, PercentsReportDelegate reportDelegate)
        {
            if (reportDelegate == null)
                reportDelegate = VoidReport;

            // The copy is built in a fresh temporary folder, so the live folder is swapped only
            // once the copy is complete.
            var tempV2Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var tempV2Path = tempV2Dir.FullName;
            var directories = Directory.GetDirectories(basePath, "*", SearchOption.AllDirectories);
            foreach (var directory in directories)
            {
                // The source prefix is replaced by the temp path, e.g. basePath C:\Sample and temp
                // C:\Temp\ab12 map C:\Sample\img to C:\Temp\ab12\img. Errors creating a folder are
                // ignored here.
                var reletive = directory.Replace(basePath, tempV2Path);
                if (!Directory.Exists(reletive))
                    try
                    {
                        Directory.CreateDirectory(reletive);
                    }
                    catch
                    {
                    }
            }
            // Files are copied only after the whole folder tree exists; files already in the temp
            // tree are overwritten.
            directories = Directory.GetFiles(basePath, "*.*", SearchOption.AllDirectories);
            foreach (var directory in directories)
            {
                var reletive = directory.Replace(basePath, tempV2Path);
                File.Copy(directory, reletive, true);
            }
            var p = WebInterfaceConfigurationManager.GetConfigurationPath(confType);
            var tempOldDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // The current folder is moved aside and the new copy moved into its place; the
                // moved-aside copy is deleted in finally whether or not the swap succeeded.
                FileOperations.SafeMove(p, tempOldDir);
                FileOperations.SafeMove(tempV2Dir.FullName, p);
                var di = new DirectoryInfo(p);
                var acl = di.GetAccessControl();
                // isProtected false makes the moved folder inherit access rules from its new
                // parent; the second argument is ignored in that case.
                acl.SetAccessRuleProtection(false, false);
                di.SetAccessControl(acl);
            }
            finally
            {
                FileOperations.SafeDelete(tempOldDir);
            }

            // Reinitializing before the virtual directory and the restore lets the manager see the
            // folder that was just put in place.
            WebInterfaceConfigurationManager.Instance.Initialize(true);
            AuthSettingIISHelper.CreateVDir(siteId, p, confType, vdirNameOverride, basePath);

            var manager = WebInterfaceConfigurationManager.Instance;
            string configFileName = Path.Combine(basePath, "Web.config");
            var restored = RestoreConfiguration(
                manager,
                confType,
                configFileName,
                reportDelegate);
            if (!restored)
                throw new InvalidOperationException(
                    String.Format(ic, Strings.RestoreFailedInitializationTemplate, confType));
        }

        /// <summary>
        /// Re-reads configurationType from configFileName, carries over the configuration objects
        /// held before the reload, saves, then reapplies authentication. Returns false if the
        /// configuration is missing before or after the reload or if the save fails, and throws if
        /// setting authentication fails. Any path that reaches the authentication step reports 10
        /// five times.
        /// </summary>
        internal static bool RestoreConfiguration(
            WebInterfaceConfigurationManager manager,
            string configurationType,
            string configFileName,
            PercentsReportDelegate reportDelegate)
        {
            // RestoreStartCount is paired up and down around the body, early returns included; a
            // nested restore adds its own pair.
            using (new DisposableAction(() => GlobalFlags.RestoreStartCount++, () => GlobalFlags.RestoreStartCount--))
            {
                var currentVersionConfig = manager.GetConfiguration(configurationType);
                if (currentVersionConfig == null)
                    return false;

                reportDelegate(10);

                // These are read before the reload because the entry obtained afterwards is a
                // separate object. The autologon flag is needed if authentication fails, and the
                // objects are copied onto the new entry.
                bool autologonWasEnabled = currentVersionConfig.ConfigurationSettings.AutoLogon.Enabled;
                object currentConfig = currentVersionConfig.ConfigurationObject;
                object currentDefaultConfig = currentVersionConfig.DefaultConfigurationObject;

                manager.TryLoadConfiguration(
                    configurationType,
                    configFileName);

                reportDelegate(10);

                var newConfig = manager.GetConfiguration(configurationType);
                if (newConfig == null)
                    return false;

                newConfig.ConfigurationObject = currentConfig;
                // The default object is carried over only when one existed, so a null never
                // replaces the loaded default.
                if (currentDefaultConfig != null)
                    newConfig.DefaultConfigurationObject = currentDefaultConfig;
                WebInterfaceConfigurationManager.ApplyPostRestoreModifications(currentVersionConfig, newConfig);

                reportDelegate(10);

                reportDelegate(10);

                if (!manager.SaveConfigurationSettings(newConfig, null))
                    return false;

                // Autologon stays on only if the loaded settings enable it and
                // GetTrustedForDelegation returns true; enabled in the backup but false from the
                // helper ends as false.
                bool autologonSetting
                    = newConfig.ConfigurationSettings.AutoLogon.Enabled
                    && AuthSettingIISHelper.GetTrustedForDelegation();

                newConfig.ConfigurationSettings.AutoLogon.Enabled = autologonSetting;
                try
                {
                    AuthSettingIISHelper.SetAuthSetting(manager, newConfig, autologonSetting);
                    reportDelegate(10);
                }
                catch (Exception ex)
                {
                    //as in setup wizard
                    reportDelegate(10);

                    //restore old autologon prop, as setting authelement failed
                    AuthSettingIISHelper.SetAutologonInWebConfig(manager, newConfig, autologonWasEnabled);

                    // The template is filled in two passes: first with configurationType, then the
                    // result is used as a format string for ex.Message, so after the first pass it
                    // must still contain a placeholder.
                    string message = string.Format(ic, Strings.RestoreAutologonSettingsFailedTemplate, configurationType);

                    message = string.Format(CultureInfo.CurrentCulture, message, ex.Message);
                    throw new InvalidOperationException(message);
                }

                return true;
            }
        }

        /// <summary>
        /// Restores previous configuration's look & feel settings to a new Web Interface
        /// replacing the default settings.
        /// </summary>
        /// <param name="item">Configuration types map item.</param>
        /// <param name="backupFoderPath">Templates backup folder.</param>
        /// <param name="sampleFolderPath">Sample Web Interface configuration folder.</param>
        /// <param name="reportDelegate">Percent reporting delegate. Initially this
        /// argument value is may be null.</param>
        /// <returns>null for success, the exception that occurred for failure</returns>
        internal static Exception RestoreConfiguration(
            ConfigurationTypeMapItem item,
            string backupFoderPath,
            string sampleFolderPath,
            PercentsReportDelegate reportDelegate)
        {
            if (reportDelegate == null)
                reportDelegate = VoidReport;

            using (new DisposableAction(() => GlobalFlags.RestoreStartCount++, () => GlobalFlags.RestoreStartCount--))
            {
                // Declared outside try so that catch and finally can undo whatever steps were
                // reached.
                string tempDir = string.Empty;
                string confPath = string.Empty;
                string exConfigPath = string.Empty;
                
                try
                {
                    // With an existing destination and a backup of version 3.2 or later, the steps
                    // here and in the nested restore pass 10 nine times; creating the destination
                    // in PrepareAbsentConfig adds five more.
                    reportDelegate(10);

                    PrepareAbsentConfig(item, backupFoderPath, sampleFolderPath, reportDelegate);

                    // The moved-aside configuration is kept inside this folder under
                    // WebInterfaceDirectory.
                    tempDir = FileOperations.CreateLocalTempDirectory(
                        WebInterfaceConfigurationManager.WebInterfaceDirectory,
                        "hidden-temp-",
                        true
                        );

                    confPath = WebInterfaceConfigurationManager.GetConfigurationPath(item.DstId);

                    // Called on the live folder before its contents are moved away.
                    FileOperations.WriteAppOffline(confPath);

                    exConfigPath = Path.Combine(tempDir, item.DstId + "-save");

                    // The current contents go to "<DstId>-save" inside tempDir, which the catch
                    // copies back from.
                    FileOperations.TryMoveConfigFolder(item.DstId, confPath, exConfigPath, tempDir);

                    Directory.CreateDirectory(confPath);

                    FileOperations.RestoreInheritedAcl(confPath);

                    // Repeated because the folder was just recreated empty.
                    FileOperations.WriteAppOffline(confPath);

                    // Sample files come first; the backup's Web.config is then applied by the
                    // nested restore, and the logo is overwritten from the backup.
                    Utils.Interop.SHFileOperation.CopyFile(sampleFolderPath + @"\*.*", confPath);
                    reportDelegate(10);

                    string backupPath = Path.Combine(backupFoderPath, item.SrcId);

                    var webConfigPath = Path.Combine(backupPath, "Web.config");

                    var reportResult =
                        RestoreConfiguration(
                            WebInterfaceConfigurationManager.Instance,
                            item.DstId,
                            webConfigPath,
                            reportDelegate
                        );
                    if (!reportResult)
                        throw new InvalidOperationException(
                            String.Format(ic, Strings.RestoreConfigurationFailTemplate, item.DstId));

                    File.Copy(
                        Path.Combine(backupPath, WebInterfaceConfigurationManager.LogoFileName),
                        WebInterfaceConfigurationManager.GetLogoFilePath(item.DstId),
                        true);
                    reportDelegate(10);

                    var bkpInfo = BackupInfo.LoadBackupInfo(backupFoderPath);
                    // The favicon is copied only from backups of version 3.2 or later; older or
                    // missing backup info skips it and one progress step.
                    if (bkpInfo != null && bkpInfo.Version >= new Version(3, 2))
                    {
                        File.Copy(
                            Path.Combine(backupPath, WebInterfaceConfigurationManager.FavIconFileName),
                            WebInterfaceConfigurationManager.GetFavIconFilePath(item.DstId),
                            true);
                        reportDelegate(10);
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the saved contents are copied back over confPath and the
                    // exception is returned instead of thrown.
                    FileOperations.SafeCopyFolderContents(exConfigPath, confPath);
                    return ex;
                }
                finally
                {
                    // Runs on success and failure alike; on failure the saved copy has already
                    // been copied back by this point.
                    FileOperations.SafeDelete(tempDir);

                    FileOperations.SafeDeleteAppOffline(confPath);

                    FileOperations.SafeDelete(exConfigPath);
                }

                return null;
            }
        }

        

        /// <summary>
        /// Refills map with the configuration types read from the backup file at filePath, each
        /// updated against the IIS sites and the ids already in use. map is cleared before the file
        /// is read.
        /// </summary>
        internal static void FillMap(string filePath, List<ConfigurationTypeMapItem> map)
        {
            var siteInfos = AuthSettingIISHelper.GetSiteInfos();

            map.Clear();
            IList<ConfigurationTypeMapItem> items = BackupFileHelper.GetConfigurationTypes(filePath);

            // Ids in use are the active configurations plus the unique types the restore will
            // create, merged case-insensitively; every item is checked against this one list.
            var activeIds = WebInterfaceConfigurationManager.Instance.Configurations.Select(c => c.ConfigurationType);
            var onWorkIds = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog.RestoreContext.GetUniqConfigTypes(items);
            List<string> combIds = onWorkIds.Union(activeIds,cmp).ToList();

            foreach (var item in items)
            {
                WebInterfaceConfigurationManager.UpdateMapItem(item, siteInfos, combIds);
                map.Add(item);
            }
        }
    }
}
