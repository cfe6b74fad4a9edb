/*
 * Keeps one shared, in-memory set of web interface configurations, each tied to a subfolder of the
 * executable's directory that holds a Web.config, and handles loading, saving, resetting, backing
 * up and restoring them. Initialize must run first: it clears three case-insensitive maps keyed by
 * configuration type and refills them, first from the enum's standard types and then from any
 * other subfolders. Most other members look their configuration up in those maps, so a type that
 * failed to load makes them return null or false. Save and load methods catch and log errors and
 * report failure through a bool, while the Try and Open helpers let exceptions propagate. Backup
 * writes each chosen configuration into a temporary folder that is then archived, and restore
 * builds source-to-destination mappings for the restore step.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.AppConfig;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;

using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// Reached only through Instance, since the constructor is private and one object is created
    /// eagerly.
    /// </summary>
    internal class WebInterfaceConfigurationManager
    {
        /// <summary>
        /// Resource retriever per configuration type, pointed at that type's folder; an entry can
        /// be absent if creating it failed during Initialize.
        /// </summary>
        private Dictionary<string, ReadFileGlobalResourceRetriever> resourceReaderMap = new Dictionary<string, ReadFileGlobalResourceRetriever>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Loaded configuration per type. LoadSettings replaces an entry only after a successful
        /// load, so a failed reload keeps the previous object.
        /// </summary>
        private Dictionary<string, WebInterfaceConfiguration> configurationMap = new Dictionary<string, WebInterfaceConfiguration>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Configuration set id per type, read by GetService and GetServiceSchema; a missing entry
        /// passes null to the service lookup.
        /// </summary>
        private Dictionary<string, string> configurationSetIdMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Formatted with the type name to give the default file that sits next to the executable,
        /// for example Web.Sample.config for type Sample.
        /// </summary>
        private const string DefaultConfigFileNameTemplate = "Web.{0}.config";
        public const string ConfigFileName = "Web.config";
        internal static readonly string FavIconFileName = "favicon.ico";
        internal static readonly string LogoFileName = "company.logo.png";
        internal static readonly string LogoFilePath = "Images";
        /// <summary>
        /// Copied from Initialize; when false, GetService and GetServiceSchema return null without
        /// trying to connect.
        /// </summary>
        private bool connectToService;

        private WebInterfaceConfigurationManager()
        {
        }

        #region Instance property

        /// <summary>
        /// Built when the class is first used; Initialize must still be called before the maps hold
        /// anything.
        /// </summary>
        private static WebInterfaceConfigurationManager instance = new WebInterfaceConfigurationManager();
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Names of the standard configuration types, used to sort them ahead of custom ones.
        /// </summary>
        private static readonly string[] standardNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));

        public static WebInterfaceConfigurationManager Instance
        {
            get { return instance; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new ordered sequence on each call over the live map, so callers that change the
        /// map while enumerating should materialize it first, as the restore code does with ToList.
        /// </summary>
        public IEnumerable<WebInterfaceConfiguration> Configurations
        {
            get
            {
                // Sorting by a bool in descending order puts standard types (true) first; each
                // group is then sorted by type name ignoring case, so Custom2 and Sample come
                // after every enum-named type.
                return configurationMap.Values
                    .OrderByDescending(v => standardNames.Contains(v.ConfigurationType, cmp))
                    .ThenBy(v => v.ConfigurationType, cmp);
            }
        }

        /// <summary>
        /// Returns the map itself, not a copy, so changes made by callers affect later service
        /// lookups.
        /// </summary>
        public IDictionary<string, string> ConfigurationSetIds
        {
            get { return configurationSetIdMap; }
        }

        #endregion Properties

        #region Helpers properties and methods

        /// <summary>
        /// Root for every per-type folder, the default Web.&lt;type&gt;.config files and the stock
        /// logo and favicon.
        /// </summary>
        internal static string WebInterfaceDirectory
        {
            get
            {
                return Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            }
        }

        #endregion Helpers properties and methods

        /// <summary>
        /// Repeated calls start from empty maps, so configurations that no longer exist on disk are
        /// dropped.
        /// </summary>
        public void Initialize(bool connectToNearestService)
        {
            resourceReaderMap.Clear();
            configurationMap.Clear();
            configurationSetIdMap.Clear();
            connectToService = connectToNearestService;
            // Standard types are loaded with their default configuration so ResetToDefault has
            // something to fall back to.
            foreach (WebInterfaceConfigurationType item in Enum.GetValues(typeof(WebInterfaceConfigurationType)))
            {
                InitializeConfiguration(item.ToString(), true);
            }
            DirectoryInfo webInterfaceCatalog = new DirectoryInfo(WebInterfaceDirectory);
            foreach (DirectoryInfo item in webInterfaceCatalog.GetDirectories())
            {
                // Folders whose name has leading or trailing whitespace are skipped, since the
                // trimmed name would not match the real path.
                string folder = item.Name.Trim();
                if (folder != item.Name)
                {
                    continue;
                }
                // Standard types were already handled by the loop above, so they are skipped to
                // avoid loading them twice and to keep their default configuration attached.
                if (IsWellKnownConfigurationFolder(folder))
                {
                    continue;
                }
                // Custom folders get no default configuration here, so ResetToDefault on them
                // depends on a Web.<type>.config having been loaded some other way.
                InitializeConfiguration(folder, false);
            }
            // Failure is reported only when not a single folder produced a loadable Web.config;
            // partial failures were logged and are not raised.
            if (configurationMap.Count == 0)
            {
                throw new FileNotFoundException(Strings.ConfigurationFilesNotFound);
            }
        }

        /// <summary>
        /// A folder without Web.config is silently ignored, which is how empty or unrelated
        /// subfolders are filtered out.
        /// </summary>
        private void InitializeConfiguration(string configurationType, bool loadDefaultConfiguration)
        {
            string configFilePath = GetConfigurationFilePath(configurationType);
            if (!File.Exists(configFilePath))
            {
                return;
            }
            try
            {
                // A failure here is logged but does not stop the configuration from loading;
                // GetResourceRetreiver then returns null for this type.
                CreateResourceRetriever(configurationType, Path.GetDirectoryName(configFilePath));
            }
            catch (Exception x)
            {
                ConfiguratorLogger.Log(MessageType.Error, x);
            }
            // The default configuration is attached to the map entry created by this load, so it
            // is skipped when the load failed and no entry exists.
            if (!LoadConfiguration(configurationType, configFilePath))
            {
                return;
            }
            if (loadDefaultConfiguration)
            {
                LoadDefaultConfiguration(configurationType);
            }
        }

        /// <summary>
        /// Returns false for an unknown type and at the first failing step, which may leave the
        /// earlier steps already applied.
        /// </summary>
        public bool ResetToDefault(string type)
        {
            WebInterfaceConfiguration configuration = GetConfiguration(type);
            if (configuration == null)
            {
                return false;
            }
            // The default object is attached only for the duration of Load, so the settings take
            // the default values while the live configuration object is put back right after.
            object configurationObject = configuration.ConfigurationObject;
            // Load the default configuration.
            configuration.ConfigurationObject = configuration.DefaultConfigurationObject;
            configuration.Load();
            configuration.ConfigurationObject = configurationObject;
            // The set id is stamped from the current application configuration rather than taken
            // from the default file.
            UpdateConfigurationSetId(configuration);
            if (!SaveConfigurationSettings(configuration))
            {
                return false;
            }
            //after initialization, reload config section so invalid default configurations will be caught
            if (!LoadConfiguration(type))
            {
                return false;
            }
            if (!LoadDefaultConfiguration(type))
            {
                return false;
            }
            // Logo and favicon are copied from the executable directory's stock files; either copy
            // failing makes the whole reset return false.
            if (!ResetLogoFile(type))
            {
                return false;
            }
            if (!ResetFavIcon(type))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops at the first configuration that fails to save, in the order given by
        /// Configurations, so the ones after it stay unsaved.
        /// </summary>
        public bool SaveConfigurations()
        {
            foreach (WebInterfaceConfiguration config in Configurations)
            {
                if (!SaveConfigurationSettings(config))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens a fresh Configuration from the type's Web.config, binds it to the map entry and
        /// lets the settings write into it before saving. An unknown type or any I/O error is
        /// logged and reported as false.
        /// </summary>
        public bool SaveConfigurationSettings(IWebInterfaceSettings settings, string fileName = null)
        {
            try
            {
                System.Configuration.Configuration config = OpenConfiguration(settings.ConfigurationType);
                WebInterfaceConfiguration configuration = GetConfiguration(settings.ConfigurationType);
                configuration.ConfigurationObject = config;
                settings.Save();
                // A different target path (compared ignoring case) is treated as an export: the
                // old file is removed first and only modified sections are written. Otherwise the
                // live file is saved in place with minimal changes.
                if (!String.IsNullOrEmpty(fileName) && (!cmp.Equals(fileName, config.FilePath)))
                {
                    File.Delete(fileName);
                    config.SaveAs(fileName, ConfigurationSaveMode.Modified);
                }
                else
                {
                    config.Save(ConfigurationSaveMode.Minimal);
                }
            }
            catch (Exception x)
            {
                ConfiguratorLogger.Log(MessageType.Error, x);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logging counterpart of TryLoadConfiguration for callers that only need success or
        /// failure. A fileName lets another file be read while still being registered under type.
        /// </summary>
        public bool LoadConfiguration(string type, string fileName = null)
        {
            try
            {
                TryLoadConfiguration(type, fileName);
            }
            catch (Exception x)
            {
                ConfiguratorLogger.Log(MessageType.Error, x);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exceptions from opening or parsing reach the caller unchanged, for callers that need the
        /// actual error.
        /// </summary>
        internal void TryLoadConfiguration(string type, string fileName)
        {
            System.Configuration.Configuration configuration = OpenConfiguration(type, fileName);
            LoadSettings(type, configuration);
        }

        /// <summary>
        /// Builds mappings only for archive entries whose source type matches a configuration that
        /// exists now; archive types with no current match are dropped before the restore step.
        /// </summary>
        internal static bool RestoreConfigurations(string fileName, RunMode runMode)
        {
            // Keeps the global restore counter raised for the duration, and lowers it even when an
            // exception escapes.
            using (new DisposableAction(() => GlobalFlags.RestoreStartCount++, () => GlobalFlags.RestoreStartCount--))
            {
                //get all currend configurations
                var currentConfigurations = instance.Configurations.ToList();

                //get all configuration types from the archive
                var configTypes = BackupFileHelper.GetConfigurationTypes(fileName);

                //get all sites from IIS
                var sites = AuthSettingIISHelper.GetSiteInfos();

                //merge two arrays of SrcId to get all existent config type names, backup and current
                //all titles of these configurations will be setted with GetConfigurationTitle
                var cfgNames = (from c in currentConfigurations select c.ConfigurationType)
                                             .Union(Forms.Wizards.RestoreConfiguration.RestoreProgressDialog.RestoreContext.GetUniqConfigTypes(configTypes), cmp)
                                             .Union(from c in instance.Configurations select c.ConfigurationType, cmp)
                                             .ToList();

                //create list of Maps
                var mapList = new List<ConfigurationTypeMapItem>(configTypes.Count);

                foreach (var mapping in configTypes)
                {
                    // Matched ignoring case, so an archived type Sample maps to a current folder
                    // named sample.
                    var config = currentConfigurations.FirstOrDefault(c => cmp.Equals(c.ConfigurationType, mapping.SrcId));

                    if (config != null)
                    {
                        // The preset destination and site id are overwritten by UpdateMapItem
                        // right after, which decides them from the current configuration's site.
                        var map = new ConfigurationTypeMapItem
                        {
                            Checked = true,
                            SrcId = mapping.SrcId,
                            SrcDesignation = WebInterfaceConfiguration.GetConfigurationTitle(mapping.SrcId, cfgNames),
                            SrcSiteId = mapping.SrcSiteId,
                            SrcVDirName = mapping.SrcVDirName,
                            DstId = config.ConfigurationType,
                            DstSiteId = -1
                        };

                        UpdateMapItem(map, sites, cfgNames);

                        // Only items that stay checked after UpdateMapItem are handed to the
                        // restore step.
                        if (map.Checked)
                        {
                            mapList.Add(map);
                        }
                    }
                }

                return ConfigurationManager.Restore.RestoreConfigurations(mapList, fileName, runMode);
            }
        }

        /// <summary>
        /// Resets the item to checked and to a destination of the same type name, then picks the
        /// destination site. For an existing configuration its site id is used, and a negative id
        /// clears the destination type so it can be chosen. Otherwise the source site id is kept if
        /// IIS has such a site, else both site (-1) and type ("") are left for selection.
        /// </summary>
        internal static void UpdateMapItem(ConfigurationTypeMapItem item, WebsiteInfoItem[] sites, List<string> configTypes)
        {
            item.Checked = true;
            item.SrcDesignation = WebInterfaceConfiguration.GetConfigurationTitle(item.SrcId, configTypes);
            item.DstId = item.SrcId;
            // Configurations are read from the shared instance, so the result depends on the
            // latest Initialize or reload.
            var configurations = instance.Configurations.ToList();

            var cfg = configurations.FirstOrDefault(c => StringComparer.OrdinalIgnoreCase.Equals(item.SrcId, c.ConfigurationType));

            if (cfg != null)
            {
                //restore to the existing Adaxes configuration
                item.DstSiteId = cfg.GetSiteId();
                if (item.DstSiteId < 0)
                {
                    //enable configuration selection for standalone Adaxes Web Interface
                    item.DstId = "";
                }
            }
            //restore to the existing Site ID
            else if (sites.Any(s => s.Id == item.SrcSiteId))
            {
                // Example: source site 2 with no matching configuration keeps destination site 2
                // when IIS lists a site with id 2.
                item.DstSiteId = item.SrcSiteId;
            }
            else
            {
                //Let user select the destination Site Id
                item.DstSiteId = -1;
                //and Adaxes configuration
                item.DstId = "";
            }
        }

        /// <summary>
        /// Same as the archive-driven overload but takes explicit source and destination type
        /// pairs; each pair becomes one map item that UpdateMapItem then fills in.
        /// </summary>
        internal static bool RestoreConfigurations(IDictionary<string, string> configurationTypes, string fileName, RunMode runMode)
        {
            using (new DisposableAction(() => GlobalFlags.RestoreStartCount++, () => GlobalFlags.RestoreStartCount--))
            {
                var map = new List<ConfigurationTypeMapItem>(configurationTypes.Count);

                var sites = AuthSettingIISHelper.GetSiteInfos();
                // Keys, values and current types together are the names GetConfigurationTitle uses
                // to build display titles.
                var configTypes = configurationTypes.Keys.Union(configurationTypes.Values, cmp)
                    .Union(from c in instance.Configurations select c.ConfigurationType, cmp).ToList();

                foreach (var m in from m in configurationTypes select new ConfigurationTypeMapItem(m))
                {
                    UpdateMapItem(m, sites, configTypes);

                    if (m.Checked)
                    {
                        map.Add(m);
                    }
                }

                return ConfigurationManager.Restore.RestoreConfigurations(map, fileName, runMode);
            }
        }

        /// <summary>
        /// A null or empty list means every loaded configuration is backed up. Errors are logged
        /// and give false, and the temporary folder is removed in every case.
        /// </summary>
        public bool BackupConfigurations(IEnumerable<string> types, string fileName)
        {
            using (new DisposableAction(() => GlobalFlags.BackupStartCount++, () => GlobalFlags.BackupStartCount--))
            {
                bool result = false;
                string tmpDirectory = string.Empty;
                try
                {
                    tmpDirectory = ConfigurationManager.FileOperations.CreateTmpDirectory();

                    // ToList copies the caller's sequence so it is enumerated only once.
                    var configTypes = (types ?? new string[0]).ToList();
                    if (!configTypes.Any())
                    {
                        configTypes = Configurations.Select(c => c.ConfigurationType).ToList();
                    }
                    result = BackupConfigurationsImpl(configTypes, fileName, tmpDirectory);
                }
                catch (Exception x)
                {
                    ConfiguratorLogger.Log(MessageType.Error, x);
                }
                finally
                {
                    ConfigurationManager.FileOperations.SafeDelete(tmpDirectory);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns null for a type that is not loaded.
        /// </summary>
        public WebInterfaceConfiguration GetConfiguration(string type)
        {
            WebInterfaceConfiguration configuration;
            configurationMap.TryGetValue(type, out configuration);
            return configuration;
        }

        /// <summary>
        /// Returns null when no retriever was created for the type.
        /// </summary>
        public ReadFileGlobalResourceRetriever GetResourceRetreiver(string type)
        {
            ReadFileGlobalResourceRetriever retriver;
            if (resourceReaderMap.TryGetValue(type, out retriver))
            {
                return retriver;
            }
            return null;
        }

        /// <summary>
        /// Builds &lt;executable dir&gt;\&lt;type&gt;\Images\company.logo.png; for type Sample that
        /// is ...\Sample\Images\company.logo.png. The file itself does not have to exist.
        /// </summary>
        public static string GetLogoFilePath(string type)
        {
            var directory = Path.GetDirectoryName(GetConfigurationFilePath(type));
            // Raised when the configuration file path has no directory part, instead of returning
            // a relative file name.
            if (string.IsNullOrEmpty(directory))
            {
                throw new InvalidOperationException();
            }
            return Path.Combine(Path.Combine(directory, LogoFilePath), LogoFileName);
        }

        /// <summary>
        /// Builds &lt;executable dir&gt;\&lt;type&gt;\favicon.ico, with the same directory check as
        /// GetLogoFilePath.
        /// </summary>
        public static string GetFavIconFilePath(string type)
        {
            var directory = Path.GetDirectoryName(GetConfigurationFilePath(type));
            if (string.IsNullOrEmpty(directory))
            {
                throw new InvalidOperationException();
            }
            return Path.Combine(directory, FavIconFileName);
        }

        public IAdmService GetService(string type)
        {
            return this.GetService(type, null);
        }

        /// <summary>
        /// The configuration set id for the type chooses which service NearestServiceRetriever
        /// looks up; the exception handler is passed along unchanged.
        /// </summary>
        public IAdmService GetService(string type, Action<Exception> exceptionHandler)
        {
            if (!connectToService)
            {
                return null;
            }
            string configSetId;
            configurationSetIdMap.TryGetValue(type, out configSetId);
            return NearestServiceRetriever.GetService(configSetId, exceptionHandler);
        }

        public IAdmServiceSchema GetServiceSchema(string type)
        {
            return this.GetServiceSchema(type, null);
        }

        /// <summary>
        /// Same lookup as GetService, but returns the service schema for the type's configuration
        /// set id.
        /// </summary>
        public IAdmServiceSchema GetServiceSchema(string type, Action<Exception> exceptionHandler)
        {
            if (!connectToService)
            {
                return null;
            }
            string configSetId;
            configurationSetIdMap.TryGetValue(type, out configSetId);
            return NearestServiceRetriever.GetServiceSchema(configSetId, exceptionHandler);
        }

        /// <summary>
        /// Returns at the first modified configuration, so later ones are not checked.
        /// </summary>
        public bool AreConfigurationsModified()
        {
            foreach (WebInterfaceConfiguration configuration in Configurations)
            {
                if (configuration.IsModified())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overwrites the type's logo with the stock copy from the executable directory. Copy does
        /// not create the Images folder, so a missing folder ends as a logged warning and false.
        /// </summary>
        public static bool ResetLogoFile(string configurationType)
        {
            var sourcePath = Path.Combine(WebInterfaceDirectory, LogoFileName);
            try
            {
                File.Copy(sourcePath, GetLogoFilePath(configurationType), true);
            }
            catch (Exception x)
            {
                string warning = String.Format(CultureInfo.CurrentCulture, Strings.ErrorResetingDefaultLogoFileTemplate, x.Message);
                ConfiguratorLogger.Log(MessageType.Warning, warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites the type's favicon with the stock one from the executable directory; failures
        /// are logged as warnings and give false.
        /// </summary>
        public static bool ResetFavIcon(string configurationType)
        {
            var sourcePath = Path.Combine(WebInterfaceDirectory, FavIconFileName);
            try
            {
                File.Copy(sourcePath, GetFavIconFilePath(configurationType), true);
            }
            catch (Exception x)
            {
                string warning = String.Format(CultureInfo.CurrentCulture, Strings.ErrorResetingDefaultFavIconFileTemplate, x.Message);
                ConfiguratorLogger.Log(MessageType.Warning, warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens Web.&lt;type&gt;.config from the executable directory and attaches it to the
        /// already loaded entry, so LoadConfiguration must have succeeded first; otherwise the
        /// failure is logged as a warning and false is returned.
        /// </summary>
        public bool LoadDefaultConfiguration(string configurationType)
        {
            try
            {
                string fileName = GetDefaultConfigurationFilePath(configurationType);
                System.Configuration.Configuration config = OpenConfiguration(configurationType, fileName);
                WebInterfaceConfiguration configuration = GetConfiguration(configurationType);
                configuration.DefaultConfigurationObject = config;
            }
            catch (Exception x)
            {
                string warning = String.Format(CultureInfo.CurrentCulture, Strings.ErrorOpeningDefaultConfigurationFileTemplate, x.Message);
                ConfiguratorLogger.Log(MessageType.Warning, warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty fileName means the type's own Web.config. The file is opened as a mapped
        /// executable configuration, so it is read as a standalone configuration file rather than
        /// through the web host.
        /// </summary>
        private static System.Configuration.Configuration OpenConfiguration(string type, string fileName = null)
        {
            string configFileName;
            if (string.IsNullOrEmpty(fileName))
            {
                configFileName = GetConfigurationFilePath(type);
            }
            else
            {
                configFileName = fileName;
            }
            // A missing file gives an IOException naming the path, kept separate from failures
            // while opening.
            if (!File.Exists(configFileName))
            {
                var exMesage = String.Format(CultureInfo.CurrentCulture, Strings.ErrorFileDoesNotExistTemplate, configFileName);
                throw new IOException(exMesage);
            }
            System.Configuration.Configuration configuration;
            try
            {
                var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFileName };
                configuration = System.Configuration.ConfigurationManager
                    .OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            }
            catch (Exception x)
            {
                // Errors while opening are rethrown as WebInterfaceConfigurationException carrying
                // only the original message.
                string errorMessage = String.Format(CultureInfo.CurrentCulture, Strings.ErrorOpeningConfigurationFileTemplate, x.Message);
                throw new WebInterfaceConfigurationException(errorMessage);
            }
            return configuration;
        }

        /// <summary>
        /// Returns null for a null or empty type; otherwise &lt;executable dir&gt;\&lt;type&gt;,
        /// whether or not that folder exists.
        /// </summary>
        internal static string GetConfigurationPath(string configurationType)
        {
            if (string.IsNullOrEmpty(configurationType))
            {
                return null;
            }
            string dir = Path.Combine(WebInterfaceDirectory, configurationType);
            return dir;
        }

        /// <summary>
        /// For type Sample this gives &lt;executable dir&gt;\Sample\Web.config.
        /// </summary>
        private static string GetConfigurationFilePath(string configurationType)
        {
            return Path.Combine(GetConfigurationPath(configurationType), ConfigFileName);
        }

        /// <summary>
        /// Creates a new configuration object on every call instead of reusing the current one, so
        /// references held elsewhere to the old object no longer match the map.
        /// </summary>
        private void LoadSettings(string type, System.Configuration.Configuration configuration)
        {
            WebInterfaceConfiguration configurationSettings = new WebInterfaceConfiguration(type);
            try
            {
                configurationSettings.ConfigurationObject = configuration;
                configurationSettings.Load();
            }
            catch (ConfigurationErrorsException x)
            {
                string errorMessage = String.Format(CultureInfo.CurrentCulture, Strings.ErrorReadingConfigurationFileTemplate, x.Message);
                throw new WebInterfaceConfigurationException(errorMessage);
            }
            configurationMap[type] = configurationSettings;
        }

        /// <summary>
        /// Case-insensitive, so a folder named sample matches an enum name Sample.
        /// </summary>
        private static bool IsWellKnownConfigurationFolder(string folder)
        {
            foreach (WebInterfaceConfigurationType configurationType in Enum.GetValues(typeof(WebInterfaceConfigurationType)))
            {
                if (cmp.Equals(configurationType.ToString(), folder))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The name is built with the current culture, which for a plain string argument does not
        /// change the result.
        /// </summary>
        private static string GetDefaultConfigurationFilePath(string configurationType)
        {
            return Path.Combine(WebInterfaceDirectory, String.Format(CultureInfo.CurrentCulture, DefaultConfigFileNameTemplate, configurationType));
        }

        /// <summary>
        /// Any retriever already stored for the type is replaced.
        /// </summary>
        private void CreateResourceRetriever(string type, string configFileDir)
        {
            ReadFileGlobalResourceRetriever resourceRetriever = new ReadFileGlobalResourceRetriever(configFileDir);
            resourceReaderMap[type] = resourceRetriever;
        }

        /// <summary>
        /// Raises the backup counter again while already inside BackupConfigurations, so it goes up
        /// by two during a backup and back down when both scopes end.
        /// </summary>
        private bool BackupConfigurationsImpl(IEnumerable<string> types, string fileName, string tempDirectory)
        {
            using (new DisposableAction(() => GlobalFlags.BackupStartCount++, () => GlobalFlags.BackupStartCount--))
            {
                List<string> newTypes = new List<string>();
                // Every requested type is checked before anything is written, so one unknown type
                // aborts the backup without a partial temporary tree. Duplicates that differ only
                // in case are written once.
                foreach (string type in types.Distinct(cmp))
                {
                    WebInterfaceConfiguration configuration = GetConfiguration(type);
                    if (configuration == null)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.WizardCouldntFindConfigurationTemplate, type));
                    }
                    newTypes.Add(type);
                }

                foreach (string type in newTypes)
                {
                    WebInterfaceConfiguration configuration = GetConfiguration(type);
                    // Each type gets its own folder in the temporary tree, holding Web.config, the
                    // logo and the favicon.
                    string configDirectory = Path.Combine(tempDirectory, type);
                    Directory.CreateDirectory(configDirectory);
                    string configPath = Path.Combine(configDirectory, ConfigFileName);
                    if (!SaveConfigurationSettings(configuration, configPath))
                    {
                        return false;
                    }
                    // Logo and favicon copies go through the GUI-safe helper; their result is not
                    // checked.
                    ConfigurationManager.FileOperations.SafeGuiCopyFile(GetLogoFilePath(type), Path.Combine(configDirectory, LogoFileName));
                    ConfigurationManager.FileOperations.SafeGuiCopyFile(GetFavIconFilePath(type), Path.Combine(configDirectory, FavIconFileName));
                    // Saving again without a file name binds the entry's ConfigurationObject to a
                    // configuration opened from the live Web.config instead of the one just saved
                    // into the temporary folder.
                    SaveConfigurationSettings(configuration);
                }
                // The list of backed-up types and the attribute friendly names are written next to
                // the configuration folders before everything is archived into fileName.
                BackupInfo.SaveBackupInfo(tempDirectory, newTypes);
                AttributeFriendlyNamesStoreHelper.SaveTo(tempDirectory);
                BackupFileHelper.Archive(fileName, tempDirectory);
                return true;
            }
        }

        /// <summary>
        /// Brings a configuration restored from an older archive up to date, using the
        /// configuration it replaces as the source for missing parts. Most steps depend on the
        /// restored assembly version and are skipped when that assembly is null. The set id is
        /// updated last so the result always carries the current id.
        /// </summary>
        internal static void ApplyPostRestoreModifications(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            UpdatePasswordComponent(originalConfiguration, restoredConfiguration);
            UpdateUserPhotosElement(originalConfiguration, restoredConfiguration);
            UpdatePageFooterElement(originalConfiguration, restoredConfiguration);
            UpdateSendSmsOperation(originalConfiguration, restoredConfiguration);
            UpdateGroupMembersOperation(originalConfiguration, restoredConfiguration);
            FixCustomizedFormView(restoredConfiguration);
            FixInvalidValueReferencesInLdapFilters(restoredConfiguration);
            UpdateCopyOperation(originalConfiguration, restoredConfiguration);
            UpdateConfigurationSetId(restoredConfiguration);
        }

        /// <summary>
        /// Replaces whatever set id came with the restored file by the one from the current
        /// application configuration.
        /// </summary>
        private static void UpdateConfigurationSetId(WebInterfaceConfiguration restoredConfiguration)
        {
            string currentId = AppConfigSection.SafeGetConfigurationSetId();
            restoredConfiguration.ConfigurationSettings.ConfigurationSetId = currentId;
        }

        private static void UpdatePasswordComponent(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            // Applies to archives older than 3.2, copying the password self-service settings over
            // from the replaced configuration.
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 2))
            {
                originalConfiguration.ConfigurationSettings.PasswordSelfService.CopyTo(restoredConfiguration.ConfigurationSettings.PasswordSelfService);
            }
        }

        private static void UpdateUserPhotosElement(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            // Applies to archives older than 3.2, copying the user photo settings over from the
            // replaced configuration.
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 2))
            {
                originalConfiguration.ConfigurationSettings.UserPhotos.CopyTo(restoredConfiguration.ConfigurationSettings.UserPhotos);
            }
        }

        /// <summary>
        /// Not gated by version: the footer is taken from the replaced configuration only when the
        /// restored one has no HTML.
        /// </summary>
        private static void UpdatePageFooterElement(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            if (string.IsNullOrEmpty(restoredConfiguration.ConfigurationSettings.PageFooter.Html))
            {
                originalConfiguration.ConfigurationSettings.PageFooter.CopyTo(restoredConfiguration.ConfigurationSettings.PageFooter);
            }
        }

        private static void UpdateSendSmsOperation(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            // Applies to archives older than 3.2, bringing in the sendSms operation from the
            // replaced configuration.
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 2))
            {
                UpdateOperation(originalConfiguration, restoredConfiguration, "sendSms");
            }
        }

        private static void UpdateGroupMembersOperation(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            // Applies to archives older than 3.7. Example: an archive from 3.5 gets only these two
            // operations added, while one from 3.1 gets every version-gated update.
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 7))
            {
                UpdateOperation(originalConfiguration, restoredConfiguration, "addToGroup");
                UpdateOperation(originalConfiguration, restoredConfiguration, "addMembers");
            }
        }

        private static void FixCustomizedFormView(WebInterfaceConfiguration restoredConfiguration)
        {
            // Applies to archives older than 3.3, covering the action panel's top-level actions
            // and the actions of every group.
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 3))
            {
                FixCustomizedFormView(restoredConfiguration.ConfigurationSettings.HomeComponent.ActionPanel.Actions);
                foreach (WebInterfaceHomeActionGroupSettings groupSettings in restoredConfiguration.ConfigurationSettings.HomeComponent.ActionPanel.Groups)
                {
                    FixCustomizedFormView(groupSettings.Actions);
                }
            }
        }

        /// <summary>
        /// Only create-object and modify-object actions have a custom form view; other action kinds
        /// are left unchanged.
        /// </summary>
        private static void FixCustomizedFormView(WebInterfaceHomeActionsSettings actionsSettings)
        {
            foreach (WebInterfaceHomeActionSettings actionSettings in actionsSettings.Items)
            {
                var createObjectAction = actionSettings as WebInterfaceCreateObjectHomeActionSettings;
                if (createObjectAction != null)
                {
                    // Overwrites any stored flag with a value derived from the form view itself.
                    createObjectAction.UseCustomFormView = IsCustomFormUsed(createObjectAction.CustomFormView);
                    continue;
                }
                var modifyObjectAction = actionSettings as WebInterfaceModifyObjectHomeActionSettings;
                if (modifyObjectAction != null)
                {
                    modifyObjectAction.UseCustomFormView = IsCustomFormUsed(modifyObjectAction.CustomFormView);
                }
            }
        }

        /// <summary>
        /// A form view counts as customized when it has at least one section or shows section
        /// navigation links; an empty view without links gives false.
        /// </summary>
        private static bool IsCustomFormUsed(WebInterfaceObjectFormViewSettings customFormView)
        {
            return (customFormView.Sections.Count > 0) || customFormView.DisplaySectionNavigationLinks;
        }

        /// <summary>
        /// Applies to archives older than 3.3, covering top-level actions and every group's
        /// actions.
        /// </summary>
        private static void FixInvalidValueReferencesInLdapFilters(WebInterfaceConfiguration restoredConfiguration)
        {
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 3))
            {
                FixInvalidValueReferencesInLdapFilters(restoredConfiguration.ConfigurationSettings.HomeComponent.ActionPanel.Actions);
                foreach (WebInterfaceHomeActionGroupSettings groupSettings in restoredConfiguration.ConfigurationSettings.HomeComponent.ActionPanel.Groups)
                {
                    FixInvalidValueReferencesInLdapFilters(groupSettings.Actions);
                }
            }
        }

        private static void FixInvalidValueReferencesInLdapFilters(WebInterfaceHomeActionsSettings actionsSettings)
        {
            // The type checks run independently without continue, so an action matching several of
            // them has each of its matching filters rewritten.
            foreach (WebInterfaceHomeActionSettings actionSettings in actionsSettings.Items)
            {
                var targetObjectAction = actionSettings as WebInterfaceTargetObjectHomeActionSettings;
                if (targetObjectAction != null)
                {
                    targetObjectAction.TargetObjectSelectionSettings.LdapFilter = FixInvalidValueReferencesInLdapFilters(targetObjectAction.TargetObjectSelectionSettings.LdapFilter);
                }
                
                var changeGroupMemberAction = actionSettings as WebInterfaceChangeGroupMemberHomeActionSettings;
                if (changeGroupMemberAction != null)
                {
                    changeGroupMemberAction.GroupSelectionInfoSettings.LdapFilter = FixInvalidValueReferencesInLdapFilters(changeGroupMemberAction.GroupSelectionInfoSettings.LdapFilter);
                }
                
                var manageGroupMembershipAction = actionSettings as WebInterfaceManageGroupMembershipHomeActionSettings;
                if (manageGroupMembershipAction != null)
                {
                    manageGroupMembershipAction.GroupSelectionInfoSettings.LdapFilter = FixInvalidValueReferencesInLdapFilters(manageGroupMembershipAction.GroupSelectionInfoSettings.LdapFilter);
                }
                
                var createObjectAction = actionSettings as WebInterfaceCreateObjectHomeActionSettings;
                if (createObjectAction != null)
                {
                    createObjectAction.ParentContainerSelectionInfoSettings.LdapFilter = FixInvalidValueReferencesInLdapFilters(createObjectAction.ParentContainerSelectionInfoSettings.LdapFilter);
                }
                
                var moveObjectAction = actionSettings as WebInterfaceMoveObjectHomeActionSettings;
                if (moveObjectAction != null)
                {
                    moveObjectAction.TargetContainerSelectionInfoSettings.LdapFilter = FixInvalidValueReferencesInLdapFilters(moveObjectAction.TargetContainerSelectionInfoSettings.LdapFilter);
                }
            }
        }

        /// <summary>
        /// Doubles every percent sign, for example (cn=%name%) becomes (cn=%%name%%). Null, empty
        /// and percent-free filters are returned as they are.
        /// </summary>
        private static string FixInvalidValueReferencesInLdapFilters(string ldapFilter)
        {
            if (string.IsNullOrEmpty(ldapFilter))
            {
                return ldapFilter;
            }
            if (ldapFilter.IndexOf('%') < 0)
            {
                return ldapFilter;
            }
            return ldapFilter.Replace("%", "%%");
        }

        /// <summary>
        /// Applies to archives older than 3.3, bringing in the copy operation from the replaced
        /// configuration.
        /// </summary>
        private static void UpdateCopyOperation(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration)
        {
            if (restoredConfiguration.AdaxesAssembly != null && restoredConfiguration.AdaxesAssembly.Version < new Version(3, 3))
            {
                UpdateOperation(originalConfiguration, restoredConfiguration, "copy");
            }
        }

        /// <summary>
        /// Takes the first operation in the replaced configuration whose name matches ignoring case
        /// and passes it to AddOperation on the restored one; nothing happens when no match exists.
        /// </summary>
        private static void UpdateOperation(WebInterfaceConfiguration originalConfiguration, WebInterfaceConfiguration restoredConfiguration, string operationName)
        {
            WebInterfaceOperationSettings operationToMigrate = null;
            foreach (WebInterfaceOperationSettings operation in originalConfiguration.ConfigurationSettings.OperationsSettings.Operations) 
            {
                if (cmp.Equals(operation.Name, operationName)) 
                { 
                    operationToMigrate = operation;
                    break;
                }
            }
            if (operationToMigrate != null)
            {
                restoredConfiguration.ConfigurationSettings.OperationsSettings.AddOperation(operationToMigrate);
            }
        }
    }
}
