/*
 * Serializable container that adds Azure AD tenant details to the domain directory information:
 * verified domains, tenant name, and flags for Exchange services and on-premises sync.
 */
using System;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    /// <summary>
    /// Binary serialization stores fields, so these private backing fields are what gets persisted.
    /// </summary>
    [Serializable]
    internal class AzureADDomainDirectoryInfo : DomainDirectoryInfo
    {
        private AzureADVerifiedDomains verifiedDomains;
        public AzureADVerifiedDomains VerifiedDomains
        {
            get { return verifiedDomains; }
            set { verifiedDomains = value; }
        }

        private string tenantName;
        public string TenantName
        {
            get { return tenantName; }
            set { tenantName = value; }
        }

        private bool hasExchangeServices;
        public bool HasExchangeServices
        {
            get { return hasExchangeServices; }
            set { hasExchangeServices = value; }
        }

        private bool onPremiseSyncEnabled;
        public bool OnPremiseSyncEnabled
        {
            get { return onPremiseSyncEnabled; }
            set { onPremiseSyncEnabled = value; }
        }
    }
}
