namespace Daldalio.Adaxes.Interop.PowerShell
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.SystemLog;

    /// <summary>
    /// Pairs a module or snap-in name with its cache file name. Neither may be null or empty.
    /// </summary>
    public class PowerShellCacheModuleInfo
    {
        public string Name { get; }
        public string FileName { get; }

        public PowerShellCacheModuleInfo(string name, string fileName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            ExceptionHelper.ThrowIfNullOrEmpty(fileName, nameof(fileName));
            Name = name;
            FileName = fileName;
        }
    }

    /// <summary>
    /// Caches the shell environment (module names, per-module commands, help, built-in aliases) in
    /// files under the common application data folder. All file work is done under syncRoot, and
    /// the refresh itself runs in a separate process through the script.
    /// </summary>
    public static class PowerShellEnvironmentCache
    {
        /// <summary>
        /// Changing this value makes the next background start wipe and rebuild the whole cache.
        /// </summary>
        private static readonly Version cacheVersion = new Version(1, 0);
        private static readonly object syncRoot = new object();
        private static DateTime cacheLastChecked = DateTime.MinValue;
        /// <summary>
        /// Readers trigger a refresh at most once per interval unless the cache is missing.
        /// </summary>
        private static readonly TimeSpan minCheckInterval = TimeSpan.FromMinutes(10);

        private static readonly BuiltInCmdletInfoProvider[] builtInCmdletProviders =
        {
            new NewAdmCriteriaInfoProvider()
        };

        /// <summary>
        /// Inserted verbatim into a PowerShell array literal, so every name must stay single-quoted
        /// and comma-separated.
        /// </summary>
        private const string additionalModulesToGetHelp = "'Adaxes', 'AzureAD', 'ExchangeOnlineManagement', 'ActiveDirectory'";
        private const string rootFolderName = "PowerShellEnvironmentCache";
        private const string commandsFolderName = "commands";
        private const string helpFolderName = "help";
        private const string fileExtension = "cache";
        private const string versionFileName = "version.info";
        private const string modulesFileName = "moduleNames.cache";
        private const string builtinAliasesFileName = "builtinAliases.cache";
        private const string defaultModulesHelpFileName = "defaultModules.adm.cache";

        private static string RootFolderPath
        {
            get { return Path.Combine(AdaxesEnvironment.GetCommonApplicationDataDirectory(), rootFolderName); }
        }

        private static string CommandsFolderPath
        {
            get { return Path.Combine(RootFolderPath, commandsFolderName); }
        }

        private static string HelpFolderPath
        {
            get { return Path.Combine(RootFolderPath, helpFolderName); }
        }

        private static string ModulesFilePath
        {
            get { return Path.Combine(RootFolderPath, modulesFileName); }
        }

        private static string BuiltinAliasesFilePath
        {
            get { return Path.Combine(RootFolderPath, builtinAliasesFileName); }
        }

        /// <summary>
        /// Initializes or updates PowerShell environment cache asynchronously.
        /// </summary>
        public static void Init()
        {
            // Runs in the background so that service start-up never waits for module discovery.
            Thread thread = new Thread(
                InitThreadProc
            );

            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
        }

        /// <summary>
        /// Gets cached modules list syncronously. Can fetch the information from the PowerShell environment if
        /// the cache should be initialized.
        /// </summary>
        /// <returns>cached modules' names or empty sequence if modules were never cached and the
        /// execution environment is inaccessible (don't contain required version of assemblies or
        /// or PowerShell are not installed) </returns>
        public static string[] GetModules()
        {
            lock (syncRoot)
            {
                EnsureCacheInitialized(false, false);
                return GetCachedModuleNames();
            }
        }

        /// <summary>
        /// Gets cached commands for fetched modules list syncronously. Can fetch the information from the
        /// PowerShell environment if the cache should be initialized.
        /// </summary>
        /// <returns>cached commands or empty collection if commands were never cached and the execution
        /// environment is inaccessible (don't contain required version of assemblies or PowerShell are
        /// not installed)</returns>
        public static AdmPowerShellCommands GetCommands()
        {
            lock (syncRoot)
            {
                EnsureCacheInitialized(false, false);
                return GetCachedCommands();
            }
        }

        /// <summary>
        /// Gets cached commands help information syncronously. Can fetch the information from the
        /// PowerShell environment if the cache should be initialized.
        /// </summary>
        /// <returns>cached commands' help information</returns>
        public static AdmPowerShellCommandsHelp GetCommandsHelp()
        {
            lock (syncRoot)
            {
                EnsureCacheInitialized(false, false);
                return GetCachedHelpInfo();
            }
        }

        #region Cache Initialization

        private static void InitThreadProc(object stateInfo)
        {
            // Waits about 10 seconds (20 steps of 500 ms) before doing any work, and gives up as
            // soon as the service begins shutting down.
            for (int i = 0; i < 20 * 500; i += 500)
            {
                if (!IsServiceStillRunning())
                {
                    return;
                }
                Thread.Sleep(500);
            }
            if (!IsServiceStillRunning())
            {
                return;
            }

            try
            {
                // Only the background path checks the version and throws; readers pass false so
                // that a broken environment yields whatever is cached instead of an exception.
                EnsureCacheInitialized(true, true);
            }
            catch (Exception ex)
            {
                Logger.Log(
                    LogMessagesAdsi.ErrorFailedToInitializePowerShellCache,
                    new LogMessageOptions { Exception = ex });
            }
        }

        private static void EnsureCacheInitialized(bool checkVersion, bool throwOnError)
        {
            lock (syncRoot)
            {
                bool cacheWasDeleted = false;
                if (checkVersion)
                {
                    // A missing or unreadable version file reads as 0.0, which never equals the
                    // current version, so the cache is rebuilt.
                    Version currentCacheVersion = LoadCacheVersion();
                    if (!cacheVersion.Equals(currentCacheVersion))
                    {
                        DeleteCache();
                        cacheWasDeleted = true;
                    }
                }

                // Folders are created before the checks below. A fresh folder, a missing module
                // list or an empty commands folder forces a refresh whatever the interval.
                bool needToInitializeCache = EnsureFoldersCreated()
                    || !File.Exists(ModulesFilePath)
                    || IsCacheFolderEmpty(CommandsFolderPath);

                // The version is written only after the folders exist again, because DeleteCache
                // removed the root.
                if (cacheWasDeleted)
                {
                    SaveCacheVersion();
                }

                if (!IsServiceStillRunning())
                {
                    return;
                }

                if (needToInitializeCache || (DateTime.Now - cacheLastChecked) > minCheckInterval)
                {
                    try
                    {
                        InitializeOrUpdateCache(throwOnError);
                    }
                    catch (Exception) when (!throwOnError)
                    {
                    }
                    finally
                    {
                        // Updated even when the refresh ended early, so a failing environment is
                        // retried only after the interval.
                        cacheLastChecked = DateTime.Now;
                    }
                }
            }
        }

        private static bool EnsureFoldersCreated()
        {
            bool foldersCreated = false;

            string rootFolderPath = RootFolderPath;
            if (!Directory.Exists(rootFolderPath))
            {
                Directory.CreateDirectory(rootFolderPath);
                foldersCreated = true;
            }

            string commandsFolderPath = CommandsFolderPath;
            if (!Directory.Exists(commandsFolderPath))
            {
                Directory.CreateDirectory(commandsFolderPath);
                foldersCreated = true;
            }

            string helpFolderPath = HelpFolderPath;
            if (!Directory.Exists(helpFolderPath))
            {
                Directory.CreateDirectory(helpFolderPath);
                foldersCreated = true;
            }

            return foldersCreated;
        }

        private static string GetModuleFileName(PSModuleInfo psModule, string executionPolicy)
        {
            return GetCacheFileName(psModule.Name, psModule.Version, executionPolicy);
        }

        private static string GetModuleFileName(PSObject psModule, string executionPolicy)
        {
            return GetCacheFileName(
                (string)psModule.Properties["Name"].Value,
                (Version)psModule.Properties["Version"].Value,
                executionPolicy
            );
        }

#if NET
        private static string GetModuleFileName(PSSnapInInfo psSnapin, string executionPolicy)
#else
        // net48 builds against PowerShellStandard.Library, which has no PSSnapInInfo: the snap-in is read late-bound.
        private static string GetModuleFileName(dynamic psSnapin, string executionPolicy)
#endif
        {
            return GetCacheFileName(psSnapin.Name, psSnapin.Version, executionPolicy);
        }

        private static string GetCacheFileName(string name, Version version, string executionPolicy)
        {
            // For example, module "Foo" 1.2 under "RemoteSigned" becomes
            // "Foo-1.2-RemoteSigned.cache". Including version and policy means any change to
            // either gives a new name, and the old file is treated as stale.
            string result = name + "-" + version + "-" + executionPolicy + "." + fileExtension;
            foreach (char forbiddenChar in Path.GetInvalidFileNameChars())
            {
                result = result.Replace(forbiddenChar, '_');
            }
            return result;
        }

        private static void CacheModuleNames(IList<string> moduleNames)
        {
            // An empty list leaves the previous file in place.
            if (moduleNames.IsNullOrEmpty())
            {
                return;
            }

            File.WriteAllLines(ModulesFilePath, moduleNames);
        }

        private static string[] GetCachedModuleNames()
        {
            string modulesFilePath = ModulesFilePath;
            if (!File.Exists(modulesFilePath))
            {
                return Array.Empty<string>();
            }

            return File.ReadAllLines(modulesFilePath);
        }

        private static AdmPowerShellCommands GetCachedCommands()
        {
            PowerShellAliases builtInAliasesCollection = null;
            if (File.Exists(BuiltinAliasesFilePath))
            {
                using (var builtInAliasesStream = File.OpenRead(BuiltinAliasesFilePath))
                {
                    try
                    {
                        builtInAliasesCollection = XmlSerializationHelper
                            .DeserializeObjectByXmlSerializer<PowerShellAliases>(builtInAliasesStream);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            Dictionary<string, string> builtInAliasesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            IList<PowerShellAliasInfo> knownAliases = builtInAliasesCollection?.Aliases;
            if (knownAliases != null)
            {
                foreach (var builtInAlias in knownAliases)
                {
                    // When several aliases point at one command, only the first one in the file is
                    // kept.
                    if (builtInAliasesMap.ContainsKey(builtInAlias.Command))
                    {
                        continue;
                    }

                    builtInAliasesMap[builtInAlias.Command] = builtInAlias.Alias;
                }
            }

            AdmPowerShellCommands result = new AdmPowerShellCommands(4096);
            // Files that cannot be read or parsed are skipped, so one corrupt module file does not
            // hide the others.
            string[] cachedCommands = Directory.GetFiles(CommandsFolderPath, "*." + fileExtension);
            foreach (string filename in cachedCommands)
            {
                using (FileStream fileStream = File.OpenRead(filename))
                {
                    AdmPowerShellCommands commandsCollection;
                    try
                    {
                        commandsCollection = XmlSerializationHelper
                            .DeserializeObjectByXmlSerializer<AdmPowerShellCommands>(fileStream);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    commandsCollection.AddAliases(builtInAliasesMap);
                    result.AddCommands(commandsCollection);
                }
            }

            // The built-in cmdlet is added on every read; it is never stored on disk.
            AddBuiltInCmdlets(result);

            return result;
        }

        private static AdmPowerShellCommandsHelp GetCachedHelpInfo()
        {
            AdmPowerShellCommandsHelp result = new AdmPowerShellCommandsHelp();
            string[] helpData = Directory.GetFiles(HelpFolderPath, "*." + fileExtension);
            foreach (string filename in helpData)
            {
                using (FileStream helpFile = File.OpenRead(filename))
                {
                    AdmPowerShellCommandsHelp helpDataObject;
                    try
                    {
                        helpDataObject = XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmPowerShellCommandsHelp>(helpFile);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    result.AddHelpData(helpDataObject);
                }
            }

            AddBuiltInCmdletsHelp(result);

            return result;
        }

        private static void AddBuiltInCmdlets(AdmPowerShellCommands result)
        {
            foreach (BuiltInCmdletInfoProvider infoProvider in builtInCmdletProviders)
            {
                infoProvider.AddCmdlets(result);
            }
        }

        private static void AddBuiltInCmdletsHelp(AdmPowerShellCommandsHelp result)
        {
            foreach (BuiltInCmdletInfoProvider infoProvider in builtInCmdletProviders)
            {
                infoProvider.AddCmdletHelp(result);
            }
        }

        private static bool IsCacheFolderEmpty(string folderPath)
        {
            // Stops at the first entry instead of listing the whole folder.
            using (var enumerator = Directory.EnumerateFileSystemEntries(folderPath).GetEnumerator())
            {
                return !enumerator.MoveNext();
            }
        }

        private static Version LoadCacheVersion()
        {
            string versionFilePath = Path.Combine(RootFolderPath, versionFileName);
            if (!File.Exists(versionFilePath))
            {
                return new Version(0, 0);
            }

            Version currentVersion;
            try
            {
                currentVersion = new Version(File.ReadAllText(versionFilePath));
            }
            catch (Exception)
            {
                currentVersion = new Version(0, 0);
            }

            return currentVersion;
        }

        private static void SaveCacheVersion()
        {
            File.WriteAllText(
                Path.Combine(RootFolderPath, versionFileName),
                cacheVersion.ToString()
            );
        }

        /// <summary>
        /// Failures are ignored; the following steps recreate whatever is missing.
        /// </summary>
        private static void DeleteCache()
        {
            if (Directory.Exists(RootFolderPath))
            {
                try
                {
                    Directory.Delete(RootFolderPath, true);
                }
                catch (Exception)
                {
                }
            }
        }

        private static void InitializeOrUpdateCache(bool throwOnError)
        {
            // Runs in a separate process, loads this assembly there and calls back into the public
            // static methods below. Literal braces in the script are doubled because of
            // string.Format.
            string newInitializationScript = string.Format(
                CultureInfo.InvariantCulture,
@"
                $windowsPS = $PSEdition -eq 'Desktop'
                Add-Type -Path '{0}'
                $powerShellCacheType = [{1}]

                # Get modules and snap-ins
                $modules = Get-Module -ListAvailable -PSEdition $PSEdition
                $snapins = @()
                if ($windowsPS) {{
                    $snapins = Get-PSSnapin
                }}
                
                [string]$executionPolicy = Get-ExecutionPolicy
                $newModules = $powerShellCacheType::CheckModulesUpdate($modules, $snapins, $PSVersionTable.PSVersion, $executionPolicy)
                if ($newModules.Count -eq 0) {{ exit }}

                # We cache help information first, because if we do it after retrieving command
                # data, the Get-Help cmdlet fails with error (unknown type uint8) and no help
                # information fetched. 

                # Delete cached help data
                $powerShellCacheType::DeleteHelpCache()

                # Help (default modules)
                $helpInfos = New-Object ""System.Collections.ArrayList""
                try {{
                    $commands = Get-Command -ErrorAction Ignore -CommandType Cmdlet,Function -ListImported
                    foreach ($command in $commands) {{
                        try {{
                            $helpInfos.Add(($command | Get-Help -Detailed -ErrorAction Ignore)) | Out-Null
                        }}
                        catch {{ }}
                    }}
                }}
                catch {{ }}
                $powerShellCacheType::CacheHelp($null, $helpInfos, $executionPolicy)

                # Help (additional modules)
                $additionalHelpModuleNames = @({2})
                Foreach ($moduleName in $additionalHelpModuleNames)
                {{
                    $module = Get-Module -List -Name $moduleName
                    if ($module)
                    {{
                        $helpInfo = $null
                        try {{
                            $helpInfo = Get-Command -ErrorAction Ignore -CommandType Cmdlet,Function -Module $module |`
                                Get-Help -Detailed -ErrorAction Ignore
                        }}
                        catch {{
                            continue
                        }}
                        $powerShellCacheType::CacheHelp($module, $helpInfo, $executionPolicy)
                    }}
                }}

                # Cache commands
                Foreach ($newModule in $newModules)
                {{
                    $commands = Get-Command -CommandType Cmdlet,Alias,Function -ErrorAction Ignore -Module $newModule.Name
                    $powerShellCacheType::CacheModuleCommands($newModule, $commands)
                }}

                # Cache built-in aliases
                $builtinAliases = Get-Alias
                $powerShellCacheType::CacheBuiltinAliases($builtinAliases)",
                    Assembly.GetExecutingAssembly().Location,
                    typeof(PowerShellEnvironmentCache).FullName,
                    additionalModulesToGetHelp);

            using (Runspace newInitializationRunspace = CreateRunspace())
            {
                if (!IsServiceStillRunning())
                {
                    return;
                }

                newInitializationRunspace.Open();
                using (PowerShell newInitializationPipeline = PowerShell.Create())
                {
                    newInitializationPipeline.Runspace = newInitializationRunspace;
                    newInitializationPipeline.AddScript(newInitializationScript);

                    // Runs asynchronously so that a service shutdown can stop the script within
                    // about half a second.
                    var initDone = newInitializationPipeline.BeginInvoke();

                    bool stopped = false;
                    while (!initDone.IsCompleted)
                    {
                        if (!IsServiceStillRunning())
                        {
                            newInitializationPipeline.Stop();
                            stopped = true;
                            break;
                        }
                        System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(500));
                    }

                    if (!stopped)
                    {
                        newInitializationPipeline.EndInvoke(initDone);
                    }
                    else
                    {
                        // A stopped run may have left files half-written, so the whole cache is
                        // dropped and rebuilt later.
                        DeleteCache();
                    }

                    // This also reports errors from a run that was stopped.
                    if (throwOnError && newInitializationPipeline.Streams.Error.Count > 0)
					{
                        StringBuilder allErrorsStringBuilder = new StringBuilder(newInitializationPipeline.Streams.Error.Count);
                        foreach (ErrorRecord errorRecord in newInitializationPipeline.Streams.Error)
                        {
                            allErrorsStringBuilder.AppendLine(errorRecord.Exception.ToString());
                        }

                        throw new InvalidPowerShellStateException(allErrorsStringBuilder.ToString());
                    }
                }
                newInitializationRunspace.Close();
            }
        }
        #endregion

        #region Calls From PowerShell Script
        private static Runspace CreateRunspace()
        {
            // The empty type table keeps the out-of-process runspace from loading the default type
            // data.
            return RunspaceFactory.CreateOutOfProcessRunspace(
                new TypeTable(Array.Empty<string>())
            );
        }

        /// <summary>
        /// UNKNOWN counts as not running, so work also stops when the status cannot be read.
        /// </summary>
        private static bool IsServiceStillRunning()
        {
            ADM_SERVICE_STATUS_ENUM currentStatus = ServiceStatusObservable.GetServiceStatus();
            return (currentStatus != ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN
                && currentStatus != ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE);
        }

        /// <summary>
        /// Called from the script. It records module names and deletes command files whose module,
        /// version or policy no longer matches. It returns the modules that have no command file
        /// yet; an empty result makes the script exit.
        /// </summary>
        public static ArrayList CheckModulesUpdate(
            IEnumerable psModules,
            object psSnapinsObject,
            Version psVersion,
            string executionPolicy)
        {
            if (psModules == null)
            {
                throw new ArgumentNullException("psModules");
            }

            // The core snap-in is always included, keyed by the shell version because it is not
            // listed as a module.
            string coreModuleName = GetCacheFileName("Microsoft.PowerShell.Core", psVersion, executionPolicy);
            Dictionary<string, PowerShellCacheModuleInfo> allModules =
                new Dictionary<string, PowerShellCacheModuleInfo>(StringComparer.OrdinalIgnoreCase)
                {
                    { coreModuleName, new PowerShellCacheModuleInfo("Microsoft.PowerShell.Core", coreModuleName) }
                };

            List<string> moduleNames = new List<string>(128);
            foreach (PSObject moduleObject in psModules)
            {
                if (moduleObject == null || moduleObject.ImmediateBaseObject == null)
                {
                    continue;
                }

                PSModuleInfo psModule = moduleObject.ImmediateBaseObject as PSModuleInfo;
                if (psModule == null)
                {
                    continue;
                }

                string cacheName = GetModuleFileName(psModule, executionPolicy);
                // Keys are file names, so the same name and version listed twice is counted once.
                if (!allModules.ContainsKey(cacheName))
                {
                    allModules.Add(cacheName, new PowerShellCacheModuleInfo(psModule.Name, cacheName));
                    moduleNames.Add(psModule.Name);
                }
            }

            IEnumerable snapinsCollection = psSnapinsObject as IEnumerable;
            if (snapinsCollection == null && psSnapinsObject != null)
            {
                object port = psSnapinsObject is PSObject
                    ? psSnapinsObject
                    : new PSObject(psSnapinsObject);
                snapinsCollection = new object[] { port };
            }

            if (snapinsCollection != null)
            {
                foreach (PSObject snapinObject in snapinsCollection)
                {
                    if (snapinObject == null || snapinObject.ImmediateBaseObject == null)
                    {
                        continue;
                    }

#if NET
                    PSSnapInInfo psSnapin = snapinObject.ImmediateBaseObject as PSSnapInInfo;
#else
                    dynamic psSnapin = snapinObject.ImmediateBaseObject.GetType().FullName == "System.Management.Automation.PSSnapInInfo" ? snapinObject.ImmediateBaseObject : null;
#endif
                    if (psSnapin == null)
                    {
                        continue;
                    }

                    // Skipped because the core entry is already keyed by the shell version.
                    if (StringComparer.OrdinalIgnoreCase.Equals(psSnapin.Name, "Microsoft.PowerShell.Core"))
                    {
                        continue;
                    }

                    string cacheName = GetModuleFileName(psSnapin, executionPolicy);
                    if (!allModules.ContainsKey(cacheName))
                    {
                        allModules.Add(cacheName, new PowerShellCacheModuleInfo(psSnapin.Name, cacheName));
                        moduleNames.Add(psSnapin.Name);
                    }
                }
            }

            CacheModuleNames(moduleNames);

            DirectoryInfo commandsDirectory = new DirectoryInfo(CommandsFolderPath);
            FileInfo[] cachedFiles = commandsDirectory.GetFiles("*." + fileExtension);
            // An existing file marks its module as up to date. Any file that matches no current
            // module is removed.
            foreach (FileInfo cachedFile in cachedFiles)
            {
                if (allModules.ContainsKey(cachedFile.Name))
                {
                    allModules.Remove(cachedFile.Name);
                }
                else
                {
                    File.Delete(cachedFile.FullName);
                }
            }

            return new ArrayList(allModules.Values.ToArray());
        }

        /// <summary>
        /// Writes one module's commands, replacing the file. An empty or failed command list still
        /// produces a file, which marks the module as cached.
        /// </summary>
        public static void CacheModuleCommands(PowerShellCacheModuleInfo moduleInfo, object psCommandsObject)
        {
            string newModuleCachePath = Path.Combine(CommandsFolderPath, moduleInfo.FileName);

            IEnumerable commandsCollection = psCommandsObject as IEnumerable;
            if (commandsCollection == null && psCommandsObject != null)
            {
                object port = psCommandsObject is PSObject
                    ? psCommandsObject
                    : new PSObject(psCommandsObject);
                commandsCollection = new object[] { port };
            }

            AdmPowerShellCommands commands = new AdmPowerShellCommands();
            if (commandsCollection != null)
            {
                try
                {
                    commands.AddCommands(commandsCollection);
                }
                catch (Exception)
                {
                }
            }

            using (FileStream fileStream = File.Create(newModuleCachePath))
            {
                XmlSerializationHelper.SerializeObjectByXmlSerializer(commands, fileStream, true, true);
            }
        }

        public static void CacheBuiltinAliases(object psAliasesObject)
        {
            PowerShellAliases aliases = new PowerShellAliases(psAliasesObject);
            using (FileStream fileStream = File.Create(BuiltinAliasesFilePath))
            {
                XmlSerializationHelper.SerializeObjectByXmlSerializer(aliases, fileStream, true, true);
            }
        }

        /// <summary>
        /// Called with $null for the default modules, which go to the fixed file name. An array of
        /// modules writes the same help to each module's file.
        /// </summary>
        public static void CacheHelp(object psModuleInfoObject, object psHelpInfoObject, string executionPolicy)
        {
            if (psHelpInfoObject == null)
            {
                return;
            }

            string cacheFileName;
            if (psModuleInfoObject == null)
            {
                cacheFileName = defaultModulesHelpFileName;
            }
            else
            {
                if (psModuleInfoObject is object[] objectArray)
                {
                    foreach (var item in objectArray)
                    {
                        CacheHelp(item, psHelpInfoObject, executionPolicy);
                    }
                    return;
                }

                PSModuleInfo psModuleInfo = psModuleInfoObject as PSModuleInfo;
                if (psModuleInfo != null)
                {
                    cacheFileName = GetModuleFileName(psModuleInfo, executionPolicy);
                }
                else
                {
                    PSObject resolvedModuleObject = psModuleInfoObject as PSObject;
                    if (resolvedModuleObject != null)
                    {
                        try
                        {
                            // A PSObject without usable Name or Version properties is skipped
                            // silently.
                            cacheFileName = GetModuleFileName(resolvedModuleObject, executionPolicy);
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }

            string newHelpCacheFilename = Path.Combine(HelpFolderPath, cacheFileName);
            IEnumerable commandsHelpCollection = psHelpInfoObject as IEnumerable;
            if (commandsHelpCollection == null)
            {
                object port = psHelpInfoObject is PSObject
                    ? psHelpInfoObject
                    : new PSObject(psHelpInfoObject);
                commandsHelpCollection = new object[] { port };
            }

            AdmPowerShellCommandsHelp commands = new AdmPowerShellCommandsHelp();
            try
            {
                commands.AddHelpData(commandsHelpCollection);
            }
            catch (Exception)
            {
            }

            using (FileStream fileStream = File.Create(newHelpCacheFilename))
            {
                XmlSerializationHelper.SerializeObjectByXmlSerializer(commands, fileStream, true, true);
            }
        }

        /// <summary>
        /// Called before the help is rebuilt, so help for removed modules does not linger.
        /// </summary>
        public static void DeleteHelpCache()
        {
            try
            {
                string[] helpData = Directory.GetFiles(HelpFolderPath, "*." + fileExtension);
                foreach (string filename in helpData)
                {
                    File.Delete(filename);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region BuiltInCmdletInfoProvider
        /// <summary>
        /// Supplies commands and help that the service itself provides and that no module file
        /// records.
        /// </summary>
        private abstract class BuiltInCmdletInfoProvider
        {
            public abstract void AddCmdlets(AdmPowerShellCommands commands);

            public abstract void AddCmdletHelp(AdmPowerShellCommandsHelp commands);
        }

        private class NewAdmCriteriaInfoProvider : BuiltInCmdletInfoProvider
        {
            private const string name = "New-AdmCriteria";
            private const string typeParamName = "Type";
            private const string expressionParamName = "Expression";

            [SuppressMessage("Performance", "CA1861", Justification = "Use as is.")]
            public override void AddCmdlets(AdmPowerShellCommands commands)
            {
                AdmPowerShellCmdletInfo cmdletInfo = new AdmPowerShellCmdletInfo
                {
                    Name = name,
                    Definition = string.Format(CultureInfo.InvariantCulture, "{0} [-{1}] <string[]> [-{2}] <string>",
                        name, typeParamName, expressionParamName),
                    ParametersXml = new AdmPowerShellCmdletParameters
                    {
                        Parameters =
                        {
                            new AdmPowerShellCmdletParameter { Name = typeParamName, Type = "String[]" },
                            new AdmPowerShellCmdletParameter { Name = expressionParamName, Type = "String" }
                        }
                    }
                };

                // Passing true here is the same flag used for the help entry below.
                commands.AddCommand(cmdletInfo, true);
            }

            public override void AddCmdletHelp(AdmPowerShellCommandsHelp commands)
            {
                Hashtable parameters = new Hashtable()
                {
                    { typeParamName, Strings.NewCriteriaTypeParamDescr },
                    { expressionParamName, Strings.NewCriteriaExpressionParamDescr }
                };

                AdmPowerShellCmdletHelpInfo newCriteriaHelpInfo = new AdmPowerShellCmdletHelpInfo(
                    name,
                    Strings.NewCriteriaSynopsis,
                    parameters);

                commands.AddCmdletInfo(newCriteriaHelpInfo, true);
            }
        }
        #endregion
    }
}
