using System;
using System.Collections.Generic;
using System.IO;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Backs up and restores, one file each (FileWasAdded, FileWasRestored), the settings files
    /// the service and its clients find beside the program or in common application data
    /// (FileFinder): SpellOutDictionary.xml, which the service takes into the configuration set
    /// when it starts after a restore, and the attribute aliases (AttributeNameAliases.xml) and
    /// attribute friendly names (AttributeFriendlyNames2.{language}.xml) files, whose content the
    /// configuration set settings now hold (adm-AttributeAliases, adm-AttributeFriendlyNames, one
    /// "language + document" value per language). Those two are not written back as files: restore
    /// runs the steps in reverse order, so this step hands them to the backend step through
    /// CrossProcessorData, which adds them to an archived configuration set settings record that
    /// lacks them.
    /// </summary>
    public class FilesBackupRestoreProcessor : BackupRestoreProcessor
    {
        private const string SpellOutDictionaryFileName = "SpellOutDictionary.xml";
        private const string AttributeFriendlyNamesFilePattern = "AttributeFriendlyNames2.*.xml";

        private bool spellOutDictionaryRestoredOverNothing;

        protected override void Backup(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string processorDir = GetProcessorDirPath(context.ArchiveTmpDirectory);
            foreach (string filePath in FindFiles())
            {
                string fileName = Path.GetFileName(filePath);
                System.IO.Directory.CreateDirectory(processorDir);
                File.Copy(filePath, Path.Combine(processorDir, fileName), true);

                Logger.Log(LogMessagesBackupRestore.FileWasAdded, fileName);
            }
        }

        protected override void RestoreComplete(BackupRestoreContext context)
        {
            // nothing to do
        }

        protected override void Restore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string archiveDir = GetProcessorDirPath(context.ArchiveTmpDirectory);
            if (!System.IO.Directory.Exists(archiveDir))
            {
                return;
            }

            string aliasesPath = Path.Combine(archiveDir, AttributeAliasesCache.FileName);
            if (File.Exists(aliasesPath))
            {
                context.CrossProcessorData["AttributeAliasesToRestore"] = File.ReadAllText(aliasesPath);
            }

            List<object> friendlyNames = new List<object>();
            foreach (string path in System.IO.Directory.GetFiles(archiveDir, AttributeFriendlyNamesFilePattern))
            {
                // "AttributeFriendlyNames2.deu.xml" gives the value "deu<document>".
                string language = Path.GetExtension(Path.GetFileNameWithoutExtension(path)).TrimStart('.');
                if (language.Length == 3)
                {
                    friendlyNames.Add(language.ToLowerInvariant() + File.ReadAllText(path));
                }
            }
            if (friendlyNames.Count > 0)
            {
                context.CrossProcessorData["AttributeFriendlyNamesToRestore"] = friendlyNames.ToArray();
            }

            string archivedSpellOutPath = Path.Combine(archiveDir, SpellOutDictionaryFileName);
            if (File.Exists(archivedSpellOutPath))
            {
                // The current file is first copied to the temp directory so RollBackRestore can put
                // it back.
                string currentPath = SpellOutDictionaryPath;
                if (File.Exists(currentPath))
                {
                    string processorDir = GetProcessorDirPath(context.TmpDirectory);
                    System.IO.Directory.CreateDirectory(processorDir);
                    File.Copy(currentPath, Path.Combine(processorDir, SpellOutDictionaryFileName), true);
                }
                else
                {
                    spellOutDictionaryRestoredOverNothing = true;
                }

                File.Copy(archivedSpellOutPath, currentPath, true);

                Logger.Log(LogMessagesBackupRestore.FileWasRestored, SpellOutDictionaryFileName);
            }
        }

        protected override void RollBackRestore(BackupRestoreContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string savedPath = Path.Combine(GetProcessorDirPath(context.TmpDirectory), SpellOutDictionaryFileName);
            if (File.Exists(savedPath))
            {
                File.Copy(savedPath, SpellOutDictionaryPath, true);
            }
            else if (spellOutDictionaryRestoredOverNothing && File.Exists(SpellOutDictionaryPath))
            {
                File.Delete(SpellOutDictionaryPath);
            }
        }

        /// <summary>
        /// Restored beside the service binary (the tool is installed next to it), where FileFinder
        /// looks first.
        /// </summary>
        private static string SpellOutDictionaryPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SpellOutDictionaryFileName); }
        }

        /// <summary>
        /// Each file where FileFinder finds it: beside the program first, else in common
        /// application data.
        /// </summary>
        private static List<string> FindFiles()
        {
            List<string> fileNames = new List<string> { SpellOutDictionaryFileName, AttributeAliasesCache.FileName };
            foreach (string directory in new[] { AppDomain.CurrentDomain.BaseDirectory, AdaxesEnvironment.GetCommonApplicationDataDirectory() })
            {
                if (!System.IO.Directory.Exists(directory))
                {
                    continue;
                }

                foreach (string path in System.IO.Directory.GetFiles(directory, AttributeFriendlyNamesFilePattern))
                {
                    string fileName = Path.GetFileName(path);
                    if (!fileNames.Contains(fileName))
                    {
                        fileNames.Add(fileName);
                    }
                }
            }

            List<string> result = new List<string>();
            foreach (string fileName in fileNames)
            {
                string filePath = FileFinder.FindFile(fileName);
                if (filePath != null)
                {
                    result.Add(filePath);
                }
            }
            return result;
        }

        private static string GetProcessorDirPath(string baseDirPath)
        {
            return Path.Combine(baseDirPath, "FilesBackupRestoreProcessor");
        }
    }
}
