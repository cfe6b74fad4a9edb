/*
 * Reads and writes the backup info XML file, which holds the version of the program that made the
 * backup and a map from each configuration name to a site id and a virtual directory. The string
 * constructor parses that XML, LoadBackupInfo reads the file from a folder and parses it, and
 * SaveBackupInfo writes a file that the string constructor can read back. Element names are in the
 * backup namespace, while the site and vdir attributes have no namespace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
    /// <summary>
    /// Represents information about the content of a backup file
    /// used to recognize and restore configurations stored within the backup.
    /// </summary>
    public class BackupInfo
    {
        private Version version;

        private const string ns = "http://daldalio.com/adaxes/backuprestore";

        private static readonly XName versionName =
            XName.Get("version", "http://daldalio.com/adaxes/backuprestore");
        private static readonly XName mapName =
            XName.Get("configSiteMap", "http://daldalio.com/adaxes/backuprestore");
        private static readonly XName itemName =
            XName.Get("add", "http://daldalio.com/adaxes/backuprestore");
        private static readonly XName siteIdName = "site";
        private static readonly XName vdirName = "vdir";

        /// <summary>
        /// Also used by BackupFileHelper to pick this entry out of an archive, comparing names
        /// without regard to case.
        /// </summary>
        public static readonly string BackupInfoFileName = "BackupInfo.xml";

        public BackupInfo()
            : this(new Version("0.0.0.0"))
        {
        }

        public BackupInfo(Version version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }

            this.version = version;
            // Keys ignore case, so "Portal" and "portal" are the same configuration.
            this.ConfigSiteMap = new Dictionary<string, Tuple<long, string>>(StringComparer.OrdinalIgnoreCase);
        }

        public BackupInfo(string xml)
            : this()
        {
            using (StringReader sr = new StringReader(xml))
            {
                var xbackupInfo = XDocument.Load(sr, LoadOptions.PreserveWhitespace | LoadOptions.SetBaseUri).Root;
                if (xbackupInfo == null)
                {
                    return;
                }

                // An empty or missing version keeps the default, and text that is not a valid
                // version, such as "abc", makes the Version constructor throw.
                var xversion = xbackupInfo.Element(versionName);
                if (xversion != null && !string.IsNullOrEmpty(xversion.Value))
                {
                    this.version = new Version(xversion.Value);
                }

                var xconfigSiteMap = xbackupInfo.Element(mapName);
                if (xconfigSiteMap == null)
                {
                    return;
                }

                // Two items whose names differ only in case make Add throw ArgumentException.
                foreach (var element in xconfigSiteMap.Elements(itemName))
                {
                    string configName = element.Value;

                    long siteId = -1;
                    var attribute = element.Attribute(siteIdName);
                    // TryParse sets the value to 0 when it fails, so it is reset here: site="3"
                    // gives 3, while site="x" or a missing site attribute gives -1.
                    if (attribute != null && !long.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out siteId))
                    {
                        siteId = -1;
                    }

                    // An empty string means no virtual directory.
                    string vdir = string.Empty;

                    attribute = element.Attribute(vdirName);
                    if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                    {
                        vdir = attribute.Value;
                    }

                    this.ConfigSiteMap.Add(configName, new Tuple<long, string>(siteId, vdir));
                }
            }
        }

        public Version Version
        {
            get { return this.version; }
        }

        public Dictionary<string, Tuple<long, string>> ConfigSiteMap { get; private set; }

        public static BackupInfo LoadBackupInfo(string folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            // Throws if the folder has no backup info file.
            return new BackupInfo(File.ReadAllText(Path.Combine(folder, BackupInfoFileName)));
        }
        /// <summary>
        /// Writes BackupInfo.xml into the folder: the version of the program that makes the backup and the
        /// configurations the backup holds (with no site or virtual directory).
        /// </summary>
        public static void SaveBackupInfo(string folder, IEnumerable<string> configurationNames)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            // GetEntryAssembly returns null when the code is called from unmanaged code, so the
            // version comes from this library's assembly instead.
            var assembly = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(BackupInfo).Assembly;
            var root = new XElement(XName.Get("backupInfo", ns),
                new XElement(versionName, assembly.GetName().Version.ToString()));
            var map = new XElement(mapName);
            // A null sequence writes an empty map; items have no site or vdir attributes, so they
            // read back as -1 and an empty string.
            foreach (string configurationName in configurationNames ?? new string[0])
            {
                map.Add(new XElement(itemName, configurationName));
            }
            root.Add(map);
            // Overwrites an existing backup info file in the folder.
            new XDocument(root).Save(Path.Combine(folder, BackupInfoFileName));
        }
    }
}
