using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
    /// <summary>
    /// Represents the object that contains information about Adaxes service.
    /// </summary>
    public class AdaxesServiceInfo
    {
        private readonly Guid? configurationSetId;
        private readonly string dnsHostName;
        private readonly string siteName;
        private readonly AdaxesServiceStatus? status;
        private readonly string version;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdaxesServiceInfo"/> class using the
        /// specified DNS host name, configuration set ID, site name, status, and version.
        /// </summary>
        /// <param name="dnsHostName">The service DNS host name.</param>
        /// <param name="configurationSetId">The unique ID of the Adaxes configuration set.</param>
        /// <param name="siteName">The Active Directory site name.</param>
        /// <param name="status">The Adaxes service status.</param>
        /// <param name="version">The version of Adaxes service.</param>
        public AdaxesServiceInfo(
            string dnsHostName, Guid? configurationSetId, string siteName,
            AdaxesServiceStatus? status, string version)
        {
            // Only the host name is required; the set ID, site, status and version can be null
            // when they are unknown.
            ExceptionHelper.ThrowIfNullOrEmpty(dnsHostName, "dnsHostName");

            this.dnsHostName = dnsHostName;
            this.configurationSetId = configurationSetId;
            this.siteName = siteName;
            this.status = status;
            this.version = version;
        }

        /// <summary>
        /// Gets the unique identifier (GUID) of the Adaxes configuration set.
        /// </summary>
        /// <value>
        /// The unique ID of the Adaxes configuration set.
        /// </value>
        public Guid? ConfigurationSetId
        {
            get { return this.configurationSetId; }
        }

        /// <summary>
        /// Gets the DNS name of a server where the service operates.
        /// </summary>
        /// <value>
        /// The DNS host name.
        /// </value>
        public string DnsHostName
        {
            get { return this.dnsHostName; }
        }

        /// <summary>
        /// Gets the name of the AD site where the service operates.
        /// </summary>
        /// <value>
        /// The name of AD site.
        /// </value>
        public string SiteName
        {
            get { return this.siteName; }
        }

        /// <summary>
        /// Gets the status of the Adaxes service.
        /// </summary>
        /// <value>
        /// The <see cref="AdaxesServiceStatus"/> object.
        /// </value>
        public AdaxesServiceStatus? Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Gets the version of the Adaxes service.
        /// </summary>
        /// <value>
        /// The version of the Adaxes service.
        /// </value>
        public string Version
        {
            get { return this.version; }
        }
    }
}
