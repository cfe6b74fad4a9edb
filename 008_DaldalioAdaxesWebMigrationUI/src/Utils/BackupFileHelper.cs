/*
 * Reads backup archives in ZIP format through SharpZipLib. Validate accepts either a file that
 * opens as an application configuration file, or an archive holding a Web.config directly inside a
 * top-level folder. GetConfigurationTypes lists each such folder as a configuration map item, and
 * Dearchive extracts the archive into a folder. Validate and GetConfigurationTypes use the same
 * pair of checks, IsOneLevelNested and IsConfigurationFileName, to decide what counts as a
 * configuration.
 */
using System.Configuration;
using ICSharpCode.SharpZipLib.Zip;
using Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration;
using Daldalio.Adaxes.Web.Migration.UI.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.Migration.UI.Utils
{
    static internal class BackupFileHelper
    {
        /// <summary>
        /// Reads entries one after another from a forward-only stream, creates folders as needed,
        /// and overwrites files that already exist.
        /// </summary>
        public static void Dearchive(string fileName, string destinationFolder)
        {
            using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(fileName)))
            {
                ZipEntry zipEntry;
                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    // An entry name may contain "..", so the combined path is resolved and checked
                    // before anything is written.
                    string newFilePath = Path.Combine(destinationFolder, zipEntry.Name);
                    // With destination "C:\Tmp\A", an entry named "..\B\Web.config" resolves to
                    // "C:\Tmp\B\Web.config" and is skipped without error.
                    if (!IsInsideFolder(newFilePath, destinationFolder))
                    {
                        continue;
                    }

                    // A directory entry only creates the folder; no data is read for it.
                    if (zipEntry.IsDirectory)
                    {
                        System.IO.Directory.CreateDirectory(newFilePath);
                        continue;
                    }

                    // The parent folder is created here because a file entry can come before its
                    // directory entry, or the archive may have no directory entry at all.
                    string destinationFolderPath = Path.GetDirectoryName(newFilePath);
                    if (!string.IsNullOrEmpty(destinationFolderPath) && !System.IO.Directory.Exists(destinationFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(destinationFolderPath);
                    }

                    // File.Create truncates an existing file, so extracted content replaces it
                    // completely.
                    using (FileStream streamWriter = File.Create(newFilePath))
                    {
                        byte[] buffer = new byte[2048];
                        while (true)
                        {
                            // Read returns the decompressed bytes of the current entry only, and 0
                            // at the end of that entry.
                            int current = zipInputStream.Read(buffer, 0, buffer.Length);
                            if (current <= 0)
                            {
                                break;
                            }

                            streamWriter.Write(buffer, 0, current);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any failure is logged as a warning rather than thrown, so an unreadable file gives an
        /// empty list and a failure partway through keeps the items already found.
        /// </summary>
        public static System.Collections.Generic.IList<ConfigurationMapItem> GetConfigurationTypes(string fileName)
        {
            var configMap = new List<ConfigurationMapItem>();

            try
            {
                // ZipFile reads the archive's central directory, so entries can be listed and
                // opened in any order.
                using (ZipFile zipFile = new ZipFile(fileName))
                {
                    var entries = zipFile
                        .Cast<ZipEntry>()
                        .Where(entry => entry.IsFile);

                    foreach (var entry in entries)
                    {
                        // The backup info file is matched without regard to case and is never
                        // added to the map.
                        if (StringComparer.OrdinalIgnoreCase.Equals(BackupInfo.BackupInfoFileName, entry.Name))
                        {
                            using (var sr = new StreamReader(zipFile.GetInputStream(entry), System.Text.Encoding.UTF8, false, 8192))
                            {
                                sr.ReadToEnd();
                                continue;
                            }
                        }

                        // "Portal/Web.config" adds an item for folder "Portal"; "Web.config" at
                        // the root and "A/B/Web.config" are both skipped.
                        if (IsOneLevelNested(entry.Name) && IsConfigurationFileName(entry.Name))
                        {
                            string webConfigFolderName = Path.GetDirectoryName(entry.Name);
                            ConfigurationMapItem item = new ConfigurationMapItem(true, webConfigFolderName, null);
                            configMap.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MessageType.Warning, ex);
            }

            return configMap;
        }

        public static void Validate(string fileName)
        {
            // A file that opens as an application configuration file is accepted without reading
            // it as an archive.
            if (IsApplicationConfigurationFile(fileName))
            {
                return;
            }

            bool isConfig = false;

            try
            {
                using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(fileName)))
                {
                    ZipEntry zipEntry;
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        if (zipEntry.IsFile && IsOneLevelNested(zipEntry.Name) && IsConfigurationFileName(zipEntry.Name))
                        {
                            isConfig = true;
                            break; // this is already a valid backup, no need in further checks
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Read errors are wrapped, with the original message put into the template and the
                // original exception kept as the inner exception.
                throw new WebInterfaceConfigurationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.InvalidBackupFileFormatTemplate,
                        ex.Message),
                    ex);
            }

            // Reached when the archive was read without error but holds no Web.config in a
            // top-level folder.
            if (!isConfig)
            {
                throw new WebInterfaceConfigurationException(Strings.InvalidBackupFileFormatMessage);
            }
        }

        /// <summary>
        /// Returns true when ConfigurationManager can open the file as a mapped configuration; any
        /// exception it raises gives false.
        /// </summary>
        public static bool IsApplicationConfigurationFile(string fileName)
        {
            System.Configuration.Configuration configuration = null;

            try
            {
                configuration = ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap() { ExeConfigFilename = fileName },
                    ConfigurationUserLevel.None);
            }
            catch (Exception)
            {
            }

            return configuration != null;
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // An empty folder means the current directory, and trailing separators are removed so
            // "C:\Tmp\A\" and "C:\Tmp\A" compare equal.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // The separator is added before the prefix test so that with root "C:\Tmp\A", the path
            // "C:\Tmp\AB\x" does not count as inside; the comparison ignores case.
            return StringComparer.OrdinalIgnoreCase.Equals(fullPath, root)
                || fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsOneLevelNested(string fileName)
        {
            // Returns true only when the name's directory part is a single non-empty segment, for
            // example "Portal" for "Portal/Web.config".
            string directony = Path.GetDirectoryName(fileName);
            return !string.IsNullOrEmpty(directony)
                && directony.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) == -1;
        }

        private static bool IsConfigurationFileName(string fileName)
        {
            // Only the final name segment is compared, ignoring case, so "Portal/web.CONFIG"
            // matches.
            return StringComparer.OrdinalIgnoreCase.Equals(Path.GetFileName(fileName), "Web.config");
        }
    }
}
