/*
 * Installs PowerShell module packages, which are zip archives carrying a nuspec manifest, into a
 * PSModules folder laid out as <id>\<version>. InstallModule reads the id and version from the
 * root-level nuspec via GetModuleInfo and checks that both derived folders stay inside the modules
 * root. It then deletes any earlier versions of that module and extracts every payload entry; if
 * extraction fails, it removes the new folder again. IsModuleInstalled looks in the same
 * <id>\<version> folder for a top-level .psd1 file. A lazily created shared Instance exists, but
 * the public constructor can also be used directly.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.IO.Compression;
    using System.Threading;
    using System.Xml;

    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Provides installation of PowerShell modules into Adaxes directory.
    /// </summary>
    public class PSModuleInstaller
    {
        private const string psModulesFolderName = "PSModules";
        private const string nuspecExtension = ".nuspec";

        /// <summary>
        /// Guards only the creation of the shared instance in Instance.
        /// </summary>
        private static readonly object instanceSyncRoot = new object();

        private static PSModuleInstaller instance;

        private readonly string modulesDirPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="PSModuleInstaller"/> class.
        /// </summary>
        public PSModuleInstaller()
        {
            // The root is created eagerly, so installs and the containment checks can assume the
            // modules folder exists. Every construction repeats this, and CreateDirectory is
            // skipped when the folder is already there.
            modulesDirPath = Path.Combine(AdaxesEnvironment.GetLocalApplicationDataDirectory(true), psModulesFolderName);

            if (!Directory.Exists(modulesDirPath))
            {
                Directory.CreateDirectory(modulesDirPath);
            }
        }

        /// <summary>
        /// Gets the installed modules directory path.
        /// </summary>
        public string ModulesDirPath
        {
            get { return modulesDirPath; }
        }

        /// <summary>
        /// Gets the <see cref="Daldalio.Adaxes.Adsi.PowerShell.PSModuleInstaller"/> instance.
        /// </summary>
        public static PSModuleInstaller Instance
        {
            get
            {
                // Double-checked locking. The unlocked read skips the lock once the instance
                // exists, and the second check inside the lock stops two racing threads from both
                // constructing one.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            var newInstance = new PSModuleInstaller();
                            // The barrier keeps the constructor's field writes from being
                            // reordered after publication. A thread that reads instance without
                            // the lock therefore never sees a half-built object.
                            Thread.MemoryBarrier();
                            instance = newInstance;
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Determines whether a module is installed.
        /// </summary>
        /// <param name="name">The module name.</param>
        /// <param name="version">The module version.</param>
        /// <returns><c>true</c> if module is installed; otherwise <c>false</c>.</returns>
        public bool IsModuleInstalled(string name, string version)
        {
            // Both arguments are required. The version string is used verbatim as a folder name,
            // so it must be spelled exactly as the package's nuspec had it at install time; for
            // example, "1.2.0" and "1.2" are different folders.
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
            ExceptionHelper.ThrowIfNullOrEmpty(version, "version");

            var info = new ModuleInfo
                       {
                           Id = name,
                           Version = version
                       };

            return IsModuleInstalled(info);
        }

        /// <summary>
        /// Installs the specified module package.
        /// </summary>
        /// <param name="packageFilePath">The module package file path.</param>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification="Some exceptions are re-thrown.")]
        public void InstallModule(string packageFilePath)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(packageFilePath, "packageFilePath");

            // The stream and archive stay open for the whole install because entries are extracted
            // directly from them.
            using (var stream = File.OpenRead(packageFilePath))
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    // A missing root nuspec, or one without exactly one id and one version, gives
                    // null. The package is then refused before anything on disk changes.
                    var info = GetModuleInfo(archive);
                    if (info == null)
                    {
                        throw new UnwillingToPerformException(Strings.ErrorPkgFileInvalid);
                    }

                    // Two checks on the derived paths: the module folder must lie strictly below
                    // the modules root, and the version folder strictly below the module folder.
                    // An id of ".." resolves above the root, and a version of "." or "" resolves
                    // to the module folder itself. Both fail because IsPathInsideDirectory
                    // requires a strictly longer path.
                    var modulePath = GetModulePath(info, false);
                    if (!IsPathInsideDirectory(modulePath, modulesDirPath) ||
                        !IsPathInsideDirectory(GetModulePath(info, true), modulePath))
                    {
                        throw new UnwillingToPerformException(Strings.ErrorPkgFileInvalid);
                    }

                    // first delete the whole directory with prior versions
                    if (Directory.Exists(modulePath))
                    {
                        // The recursive delete removes every installed version of this id, not
                        // only the one being replaced, so at most one version per module remains.
                        Directory.Delete(modulePath, true);
                    }

                    // From here on modulePath is the version folder, which is what the per-entry
                    // checks and the cleanup in the catch refer to.
                    modulePath = GetModulePath(info, true);
                    Directory.CreateDirectory(modulePath);

                    try
                    {
                        foreach (var archiveEntry in archive.Entries)
                        {
                            // Packaging metadata is skipped: the _rels and package folders, any
                            // .nuspec entry at any depth, and the content-types file. Only the
                            // module's own files are written.
                            if (archiveEntry.FullName.StartsWith("_rels/", StringComparison.OrdinalIgnoreCase) ||
                                archiveEntry.FullName.StartsWith("package/", StringComparison.OrdinalIgnoreCase) ||
                                string.Equals(Path.GetExtension(archiveEntry.FullName), nuspecExtension, StringComparison.OrdinalIgnoreCase) ||
                                string.Equals(archiveEntry.FullName, "[Content_Types].xml", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            // GetFullPath resolves ".." segments before the containment check. For
                            // example, an entry "..\x.ps1" resolves into the module folder beside
                            // the version folder and is refused. A rooted entry name replaces
                            // modulePath entirely in Path.Combine and is refused the same way.
                            var filePath = Path.GetFullPath(Path.Combine(modulePath, archiveEntry.FullName));
                            if (!IsPathInsideDirectory(filePath, modulePath))
                            {
                                // Throwing inside the try lets the catch remove everything
                                // extracted so far.
                                throw new UnwillingToPerformException(Strings.ErrorPkgFileInvalid);
                            }

                            // An archive may list a file without a separate entry for its folder,
                            // so each file's parent folder is created on demand.
                            var directoryPath = Path.GetDirectoryName(filePath);
                            if (!Directory.Exists(directoryPath))
                            {
                                Directory.CreateDirectory(directoryPath);
                            }

                            // Folder entries have no file name; their directory was created above.
                            if (string.IsNullOrEmpty(archiveEntry.Name))
                            {
                                continue;
                            }

                            // ExtractToFile without the overwrite flag throws if the target
                            // already exists, for instance when two entries map to the same path.
                            // The catch then removes the whole version folder.
                            archiveEntry.ExtractToFile(filePath);
                        }
                    }
                    // remove the directory in case of any error
                    catch (Exception)
                    {
                        Directory.Delete(modulePath, true);
                        // A bare throw keeps the original exception and stack trace for the
                        // caller.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id and version from the first root-level .nuspec entry. Returns null when
        /// there is no such entry, or when its metadata lacks exactly one id or one version element
        /// in the nuspec namespace. XML parse errors are not caught; they propagate out of
        /// InstallModule before any folder is touched.
        /// </summary>
        private ModuleInfo GetModuleInfo(ZipArchive archive)
        {
            // Elements must be in this namespace; a manifest that uses a different namespace
            // matches no nodes, so the package counts as invalid.
            const string nuspecNamespaceUri = "http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd";

            ZipArchiveEntry nuspecFile = null;

            // find nuspec definition
            foreach (var archiveEntry in archive.Entries)
            {
                // An empty directory name means the entry sits at the archive root, so a nuspec
                // inside a subfolder is ignored. When the root holds several nuspec files, archive
                // order decides which one is read.
                if (string.IsNullOrEmpty(Path.GetDirectoryName(archiveEntry.FullName)) &&
                    string.Equals(Path.GetExtension(archiveEntry.FullName), nuspecExtension, StringComparison.OrdinalIgnoreCase))
                {
                    nuspecFile = archiveEntry;
                    break;
                }
            }

            if (nuspecFile == null)
            {
                return null;
            }

            using (var stream = nuspecFile.Open())
            {
                var nuspecDoc = new XmlDocument();
                nuspecDoc.Load(stream);
                var namespaceManager = new XmlNamespaceManager(nuspecDoc.NameTable);
                namespaceManager.AddNamespace("n", nuspecNamespaceUri);
                
                var nodes = nuspecDoc.SelectNodes("/n:package/n:metadata/n:id", namespaceManager);
                // Zero matches and several matches both make the package invalid.
                if (nodes == null || nodes.Count != 1 || nodes[0] == null)
                {
                    return null;
                }

                // InnerText is taken as-is, without trimming, and becomes a folder name in
                // GetModulePath.
                var moduleName = nodes[0].InnerText;

                nodes = nuspecDoc.SelectNodes("/n:package/n:metadata/n:version", namespaceManager);
                if (nodes == null || nodes.Count != 1 || nodes[0] == null)
                {
                    return null;
                }

                var version = nodes[0].InnerText;

                return new ModuleInfo
                       {
                           Id = moduleName,
                           Version = version
                       };
            }
        }

        /// <summary>
        /// True only when path resolves strictly below directoryPath. A trailing separator is
        /// appended to the directory so a sibling that shares its prefix fails: with directory
        /// C:\M\Mod, the path C:\M\Mod2\a is compared against C:\M\Mod\ and rejected. The length
        /// test rejects the directory itself, whether given as C:\M\Mod or C:\M\Mod\. Comparison
        /// ignores case.
        /// </summary>
        private static bool IsPathInsideDirectory(string path, string directoryPath)
        {
            var fullDirectoryPath = Path.GetFullPath(directoryPath);
            if (!fullDirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullDirectoryPath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            return fullPath.Length > fullDirectoryPath.Length &&
                   fullPath.StartsWith(fullDirectoryPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds &lt;root&gt;\&lt;id&gt; or &lt;root&gt;\&lt;id&gt;\&lt;version&gt; with no
        /// validation of either part. InstallModule checks the results with IsPathInsideDirectory
        /// for that reason.
        /// </summary>
        private string GetModulePath(ModuleInfo info, bool includeVersion)
        {
            if (includeVersion)
            {
                return Path.Combine(modulesDirPath, info.Id, info.Version);
            }
            else
            {
                return Path.Combine(modulesDirPath, info.Id);
            }
        }

        /// <summary>
        /// Requires the version folder to exist and to hold at least one .psd1 directly inside it;
        /// subfolders are not searched. A folder with no top-level manifest, such as an empty one,
        /// counts as not installed.
        /// </summary>
        private bool IsModuleInstalled(ModuleInfo info)
        {
            var modulePath = GetModulePath(info, true);
            if (!Directory.Exists(modulePath))
            {
                return false;
            }

            // since .psd1 filename is guaranteed to be the same as the directory name it is enough just
            // to check whether there is any .psd1 file in the directory
            foreach (var file in Directory.EnumerateFiles(modulePath, "*.psd1", SearchOption.TopDirectoryOnly))
            {
                // Returns on the first match, so enumeration stops after one file.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Holds the nuspec id and version strings. Id becomes the module folder name and Version
        /// its subfolder name.
        /// </summary>
        private class ModuleInfo
        {
            public string Id { get; set; }

            public string Version { get; set; }
        }
    }
}
