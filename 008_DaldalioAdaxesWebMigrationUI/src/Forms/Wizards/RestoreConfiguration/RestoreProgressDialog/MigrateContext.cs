namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Web.Migration.UI.Utils;

    /// <summary>
    /// Restore process context data.
    /// </summary>
    internal class MigrateContext
    {
        private AdaxesServiceInfo serviceInfo;
        private List<ConfigurationMapItem> map;
        private string backupFolderPath;

        /// <summary>
        /// All three arguments are required; an empty backup path also throws
        /// ArgumentNullException. The list is kept as given, and ProgressPane builds one task per
        /// item in its order.
        /// </summary>
        public MigrateContext(AdaxesServiceInfo serviceInfo, List<ConfigurationMapItem> map, string backupFolderPath)
        {
            if (serviceInfo == null)
            {
                throw new ArgumentNullException(nameof(serviceInfo));
            }

            if (map == null)
            {
                throw new ArgumentNullException(nameof(map));
            }

            if (string.IsNullOrEmpty(backupFolderPath))
            {
                throw new ArgumentNullException(nameof(backupFolderPath));
            }

            this.serviceInfo = serviceInfo;
            this.map = map;
            this.backupFolderPath = backupFolderPath;
        }

        /// <summary>
        /// Gets Adaxes service information used by the migration process.
        /// </summary>
        /// <returns>The Adaxes service information.</returns>
        public AdaxesServiceInfo AdaxesServiceInfo
        {
            get
            {
                return this.serviceInfo;
            }
        }

        /// <summary>
        /// Gets migration items.
        /// </summary>
        /// <returns>The list of migration items.</returns>
        public List<ConfigurationMapItem> Map
        {
            get
            {
                return this.map;
            }
        }

        /// <summary>
        /// Gets backup folder path.
        /// </summary>
        /// <returns>The backup folder path.</returns>
        public string BackupFolderPath
        {
            get
            {
                return this.backupFolderPath;
            }
        }

        /// <summary>
        /// Gets the full Adaxes service host name (or <see cref="string.Empty"/>).
        /// </summary>
        /// <returns>The full Adaxes service host name.</returns>
        public string AdaxesServiceHost
        {
            get
            {
                // The object cast makes this a reference check, bypassing any == overload on the
                // service type.
                if ((object)this.AdaxesServiceInfo.Service == null)
                {
                    return string.Empty;
                }

                return this.AdaxesServiceInfo.Service.DnsHostName;
            }
        }
    }
}
