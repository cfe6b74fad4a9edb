/*
 * Holds the Azure-specific part of a managed domain's settings: the national cloud, the
 * synced-object management options, whether this service owns the sync root, the sync data
 * interval and a hash of the domain's DNS settings. The values are either read from an
 * IAdmManagedDomain or passed in directly. IsUpToDate re-reads the ownership flag and the hash and
 * reports whether they still match the stored ones.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal class AzureADManagedDomainSettings : ManagedDomainSettings
    {
        private readonly AzureNationalCloud nationalCloud;
        /// <summary>
        /// Not readonly so that SetSyncedObjectManagementOptions can assign it on a clone.
        /// </summary>
        private IAdmDomainSyncedObjectManagementOptions syncedObjectManagementOptions;
        private readonly bool isCurrentServiceOwner;
        private readonly TimeSpan syncDataInterval;
        /// <summary>
        /// Hash from AzureADObjectBackendStore.GetSettingsHash, kept only for comparison in
        /// IsUpToDate.
        /// </summary>
        private readonly long domainDnsSettingsHash;

        public AzureNationalCloud NationalCloud
        {
            get { return nationalCloud; }
        }

        public IAdmDomainSyncedObjectManagementOptions SyncedObjectManagementOptions
        {
            get { return syncedObjectManagementOptions; }
        }

        public bool IsCurrentServiceOwner
        {
            get { return isCurrentServiceOwner; }
        }

        public TimeSpan SyncDataInterval
        {
            get { return syncDataInterval; }
        }

        public AzureADManagedDomainSettings(IAdmManagedDomain admManagedDomain)
            : base(admManagedDomain)
        {
            // The domain object must also implement IAdmAzureManagedDomain, or the cast throws
            // InvalidCastException.
            var adDomain = (IAdmAzureManagedDomain)admManagedDomain;
            nationalCloud = adDomain.NationalCloud;
            syncedObjectManagementOptions = adDomain.SyncedObjectManagementOptions;
            isCurrentServiceOwner = ReadIsCurrentServiceOwner(admManagedDomain);
            // Stored in seconds on the domain object; for example, 900 becomes a 15-minute
            // TimeSpan.
            syncDataInterval = TimeSpan.FromSeconds(adDomain.SyncDataIntervalSec);
            domainDnsSettingsHash = AzureADObjectBackendStore.GetSettingsHash(admManagedDomain);
        }

        internal AzureADManagedDomainSettings(
            long lastKnownUsnChanged,
            string displayName,
            string[] sourceAnchors,
            AzureNationalCloud nationalCloud,
            IAdmDomainSyncedObjectManagementOptions syncedObjectManagementOptions,
            bool isCurrentServiceOwner,
            TimeSpan syncDataInterval,
            long domainDnsSettingsHash)
            : base(lastKnownUsnChanged, displayName, sourceAnchors)
        {
            this.nationalCloud = nationalCloud;
            this.syncedObjectManagementOptions = syncedObjectManagementOptions;
            this.isCurrentServiceOwner = isCurrentServiceOwner;
            this.syncDataInterval = syncDataInterval;
            this.domainDnsSettingsHash = domainDnsSettingsHash;
        }

        public override bool IsUpToDate(IAdmManagedDomain admManagedDomain)
        {
            // The base checks run first. This method's own checks then compare only ownership and
            // the DNS settings hash, so a change to the national cloud, the options or the
            // interval alone does not fail them.
            if (!base.IsUpToDate(admManagedDomain))
            {
                return false;
            }

            var newIsCurrentServiceOwner = ReadIsCurrentServiceOwner(admManagedDomain);

            if (isCurrentServiceOwner != newIsCurrentServiceOwner)
            {
                return false;
            }

            var newDomainDnsSettingsHash = AzureADObjectBackendStore.GetSettingsHash(admManagedDomain);
            if (newDomainDnsSettingsHash != domainDnsSettingsHash)
            {
                return false;
            }

            return true;
        }

        public AzureADManagedDomainSettings SetSyncedObjectManagementOptions(IAdmDomainSyncedObjectManagementOptions value)
        {
            // MemberwiseClone makes a shallow copy, so the clone shares every other field,
            // including base data, with this instance; only the options reference differs.
            var settingsCopy = (AzureADManagedDomainSettings) MemberwiseClone();
            settingsCopy.syncedObjectManagementOptions = value;
            return settingsCopy;
        }

        private static bool ReadIsCurrentServiceOwner(IAdmManagedDomain admManagedDomain)
        {
            var syncRoot = AdmManagedDomainHelper.GetSyncRoot((IAdmObject)admManagedDomain);
            // Without a sync root, the service is treated as not the owner.
            if (syncRoot == null)
            {
                return false;
            }
            
            return syncRoot.IsCurrentServiceOwner();
        }
    }
}
