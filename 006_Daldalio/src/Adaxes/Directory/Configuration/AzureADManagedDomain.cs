/*
 * Represents an Azure AD domain under management. It holds the tenant name, verified domains, and
 * the Exchange and on-premise sync flags read from directory info. From these it derives UPN
 * suffixes and the set of on-premise domains whose synced objects are hidden. Instances are
 * treated as immutable: SetSettings and SetCredential build a copy through the private prototype
 * constructor, which copies the Azure fields and recomputes the hidden-domain set from the new
 * settings. That set is a snapshot of the on-premise managed domains at construction time, so
 * domains registered later are not reflected until a new instance is built.
 * GetOnPremiseSyncedDomains and IsReady query a backend store built over this instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal class AzureADManagedDomain : ManagedDomain
    {
        private readonly string tenantName;
        private readonly AzureADVerifiedDomains verifiedDomains;
        private readonly bool hasExchangeServices;
        /// <summary>
        /// Case-insensitive set of on-premise domain names, rebuilt by
        /// BuildDomainsToHideSyncedObjectsFrom in every constructor.
        /// </summary>
        private readonly HashSet<string> domainsToHideSyncedObjectsFrom;
        private readonly bool onPremiseSyncEnabled;

        public override DirectoryType DirectoryType
        {
            get { return DirectoryType.AzureAD; }
        }

        public override string[] UpnSuffixes
        {
            get
            {
                // Null when the instance was built from a name alone or from null directory info;
                // such a domain offers no suffixes.
                if (verifiedDomains == null)
                {
                    return Array.Empty<string>();
                }

                var resultList = new List<string>(verifiedDomains.AllDomains.Length);
                // The default check runs before the mail check, so a default domain ending in
                // mail.onmicrosoft.com is still kept. Example: with default
                // example.onmicrosoft.com and domains example.com and
                // example.mail.onmicrosoft.com, the result is the default and example.com.
                foreach (var domain in verifiedDomains.AllDomains)
                {
                    // Always keep the default verified domain.
                    if (StringComparer.OrdinalIgnoreCase.Equals(domain, verifiedDomains.DefaultDomain))
                    {
                        resultList.Add(domain);
                        continue;
                    }

                    // Skip mail.onmicrosoft.com domains
                    if (domain.EndsWith("mail.onmicrosoft.com", StringComparison.OrdinalIgnoreCase) ||
                        domain.EndsWith("mail.onmicrosoft.us", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
            
                    resultList.Add(domain);
                }

                return resultList.ToArray();
            }
        }

        public override string DefaultUpnSuffix
        {
            get
            {
                // Null when verifiedDomains is null, unlike UpnSuffixes, which returns an empty
                // array in that case.
                return verifiedDomains?.DefaultDomain;
            }
        }

        public AzureADManagedDomain(string domainName, AzureADManagedDomainSettings settings) :
            base(domainName, settings)
        {
            // Only the name and settings are known here, so tenant, verified domains and flags
            // stay at their defaults, and the base sets the status to waiting for init.
            domainsToHideSyncedObjectsFrom = BuildDomainsToHideSyncedObjectsFrom(settings.SyncedObjectManagementOptions);
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "sid",
            Justification = "It comes from wrapped object")]
        public AzureADManagedDomain(AzureADDomainDirectoryInfo directoryInfo, ManagedDomainStatusInfo status,
            AzureAppDomainCredential credential, AzureADManagedDomainSettings settings)
            : base(directoryInfo, status, credential, settings)
        {
            // A null directoryInfo leaves the Azure fields at their defaults; the base constructor
            // does the same for the identity fields.
            if (directoryInfo != null)
            {
                tenantName = directoryInfo.TenantName;
                verifiedDomains = directoryInfo.VerifiedDomains;
                hasExchangeServices = directoryInfo.HasExchangeServices;
                onPremiseSyncEnabled = directoryInfo.OnPremiseSyncEnabled;
            }

            domainsToHideSyncedObjectsFrom = BuildDomainsToHideSyncedObjectsFrom(settings.SyncedObjectManagementOptions);
        }

        public AzureADManagedDomain(AzureADManagedDomain prototype)
            : this(prototype, null)
        {
        }

        private AzureADManagedDomain(AzureADManagedDomain prototype, ManagedDomainOverrides overrides)
            : base(prototype, overrides)
        {
            tenantName = prototype.tenantName;
            verifiedDomains = prototype.verifiedDomains;
            hasExchangeServices = prototype.hasExchangeServices;
            onPremiseSyncEnabled = prototype.onPremiseSyncEnabled;
            // Settings already reflects any override applied by the base constructor, so a
            // SetSettings call with new synced-object options gets a recomputed set.
            domainsToHideSyncedObjectsFrom = BuildDomainsToHideSyncedObjectsFrom(Settings.SyncedObjectManagementOptions);
        }

        public override DomainConnectionInfoBase CreateConnectionInfo(DomainCredentialBase credential)
        {
            // The credential must be an AzureAppDomainCredential; any other type makes the cast
            // throw InvalidCastException.
            return new AzureADDomainConnectionInfo(Settings.NationalCloud, (AzureAppDomainCredential)credential);
        }

        public override bool IsRecycleBinEnabled()
        {
            //Always enabled for Azure AD
            return true;
        }

        internal override ManagedDomain SetSettings(ManagedDomainSettings newSettings)
        {
            // Returns a new instance and leaves this one unchanged. The new settings must be
            // AzureADManagedDomainSettings, because the prototype constructor reads them through
            // the casting Settings property.
            return new AzureADManagedDomain(this, new ManagedDomainOverrides { Settings = newSettings });
        }

        internal override ManagedDomain SetCredential(DomainCredentialBase credential)
        {
            // Every other field is copied from this instance; a null credential keeps the current
            // one because the base constructor coalesces overrides.
            return new AzureADManagedDomain(this, new ManagedDomainOverrides { Credential = credential });
        }

        public string TenantName
        {
            get { return tenantName; }
        }

        public bool HasExchangeServices
        {
            get { return hasExchangeServices; }
        }

        public bool OnPremiseSyncEnabled
        {
            get { return onPremiseSyncEnabled; }
        }

        public new AzureADManagedDomainSettings Settings
        {
            // Throws InvalidCastException if the base holds a settings object of another type.
            get { return (AzureADManagedDomainSettings)base.Settings; }
        }

        /// <summary>
        /// Gets a list of managed domains that denote domains cloud objects from which will be hidden by Azure AD management server.
        /// </summary>
        public HashSet<string> DomainsToHideSyncedObjectsFrom
        {
            get { return domainsToHideSyncedObjectsFrom; }
        }

        public AzureADVerifiedDomains VerifiedDomains
        {
            get { return verifiedDomains; }
        }

        /// <summary>
        /// Gets a list of on-premise domains that have at least one object that is on-premise
        /// synced with this Azure AD domain.
        /// </summary>
        /// <returns>A list of on-premise syncing domains</returns>
        public IList<string> GetOnPremiseSyncedDomains()
        {
            // A domain that is not operating reports no synced domains without touching the
            // backend store.
            if (!Status.IsOperating)
            {
                return Array.Empty<string>();
            }

            var onPremiseDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise);
            var resultList = new List<string>(onPremiseDomains.Count);
            try
            {
                // Every candidate is checked against the same store. If the domain becomes
                // unavailable midway, the exception is swallowed and the names found so far are
                // returned.
                var backendStore = new AzureADObjectBackendStore(this);
                foreach (var onPremisedDomain in onPremiseDomains)
                {
                    if (backendStore.HasSyncedObjectsFromDomain(onPremisedDomain.Name))
                    {
                        resultList.Add(onPremisedDomain.Name);
                    }
                }
            }
            catch (InvalidDomainException)
            {
                // The domain is not available.
            }

            return resultList;
        }

        public bool IsReady()
        {
            // Waiting for init is never ready; an inactive domain is ready only when its cache
            // status is Ready; any other status counts as ready.
            if (Status.IsWaitingForInit)
            {
                return false;
            }

            if (Status.IsInactive)
            {
                var backendStore = new AzureADObjectBackendStore(this);
                var cacheStatus = backendStore.GetCacheStatus();
                return cacheStatus.StatusType == AzureADDomainCacheStatusType.Ready;
            }

            return true;
        }

        private static HashSet<string> BuildDomainsToHideSyncedObjectsFrom(IAdmDomainSyncedObjectManagementOptions options)
        {
            HashSet<string> domainsToExclude;
            // Manage nothing yields an empty set.
            if (options.ManagementType == ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGENOTHING)
            {
                return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            // Manage specific domains: the listed domains are excluded. For example, on-premise A,
            // B and C with the list [b] gives {A, C}, because the comparison ignores case. A null
            // or empty list excludes nothing.
            if (options.ManagementType == ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGESPECIFICDOMAINS)
            {
                var excludeDomains = options.ManagedDomains;
                domainsToExclude = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (excludeDomains != null && excludeDomains.Length > 0)
                {
                    domainsToExclude.UnionWith(excludeDomains);
                }
            }
            else
            {
                // Any other management type excludes nothing, so every on-premise domain name is
                // returned.
                domainsToExclude = null;
            }
            
            var onPremiseDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise);

            // The result compares case-insensitively, so lookups by domain name ignore case.
            return new HashSet<string>(
                onPremiseDomains.Where(domain => domainsToExclude == null || !domainsToExclude.Contains(domain.Name))
                    .Select(domain => domain.Name),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
