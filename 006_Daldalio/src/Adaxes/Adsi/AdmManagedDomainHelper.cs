/*
 * Static helpers that read and write managed-domain settings kept as attributes on an IAdmObject:
 * directory type, SSL usage, tenant Id, national cloud, display name, sync ownership and interval,
 * default locations and synced-object management options. Getters fall back to a default when an
 * attribute is absent, such as 0 for SSL usage, OnPremise for the directory type and 60 seconds
 * for the sync interval. Every setter here only calls Put or PutEx and leaves the commit to the
 * caller. RegisterDomain gathers several of these setters and commits them in one SetInfo call.
 * GetSyncRoot and EnsureSyncRootCreated find, or create and commit, the "CN=Sync Root" child of a
 * domain object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi {
    /// <summary>
    /// Stateless helpers; every method works only on the IAdmObject passed to it.
    /// </summary>
    internal static class AdmManagedDomainHelper {
        /// <summary>
        ///     Default interval of initial synchronization
        /// </summary>
        public const int AzureADDefaultSyncDataIntervalSec = 60;

        /// <summary>
        ///     Validates the tenant Id, application Id and secret and creates
        ///     an application domain credential object.
        /// </summary>
        /// <exception cref="ArgumentException">Invalid application Id, tenant Id or secret.</exception>
        public static AzureAppDomainCredential ValidateAndCreateAzureDomainCredential(
            string tenantIdArg,
            string applicationIdArg,
            string secretArg) {
            // Both Ids must be non-null and non-empty; they are trimmed below, so surrounding
            // spaces never reach the credential.
            ExceptionHelper.ThrowIfNullOrEmpty(tenantIdArg, "tenantIdArg");
            ExceptionHelper.ThrowIfNullOrEmpty(applicationIdArg, "applicationIdArg");

            // Skip empty password ("").
            if (string.IsNullOrWhiteSpace(secretArg)) {
                // The secret gets a stricter check than the Ids: null, empty and whitespace-only
                // values such as "  " are all rejected here.
                throw new ArgumentException(Microsoft365Strings.ErrorAppSecretInvalid);
            }

            // Only the Ids are trimmed, so " abc " becomes "abc", while the secret is passed on
            // with its exact characters.
            return new AzureAppDomainCredential(
                tenantIdArg.Trim(),
                applicationIdArg.Trim(),
                secretArg,
                null);
        }

        /// <summary>
        /// Registers a domain on the given object.
        /// </summary>
        internal static void RegisterDomain(IAdmObject obj, DomainConnectionInfoBase connectionInfo) {
            // Both arguments are checked before anything is written, so a null argument leaves the
            // object unchanged.
            ExceptionHelper.ThrowIfNull(obj, "obj");
            ExceptionHelper.ThrowIfNull(connectionInfo, "connectionInfo");

            string? userName = null;
            string? password = null;
            // The credential type decides the stored directory type and what goes into the
            // userPrincipalName and unicodePwd attributes.
            DomainCredentialBase credential = connectionInfo.DomainCredential;
            // A credential type matched by neither case leaves both userName and password null,
            // and null is then written to both attributes.
            switch (credential.Type) {
                case DomainCredentialType.OnPremiseNetworkCredential:
                    SetDomainType(obj, Directory.DirectoryType.OnPremise);

                    OnPremiseDomainCredential onPremcredential = (OnPremiseDomainCredential) credential;
                    // With no network credential, empty strings are stored rather than null.
                    if (onPremcredential.NetworkCredential == null) {
                        userName = string.Empty;
                        password = string.Empty;
                    } else {
                        // The user name comes from the helper, not straight from
                        // NetworkCredential.UserName; the password is taken as is.
                        userName = NetworkCredentialHelper.ExtractUserName(onPremcredential.NetworkCredential);
                        password = onPremcredential.NetworkCredential.Password;
                    }
                    break;

                case DomainCredentialType.AzureApplicationCredential:
                    SetDomainType(obj, Directory.DirectoryType.AzureAD);

                    AzureAppDomainCredential azureCredential = (AzureAppDomainCredential) credential;
                    // For Azure the application Id is stored in the userPrincipalName attribute
                    // and the client secret in unicodePwd.
                    userName = azureCredential.ApplicationId;
                    password = azureCredential.Secret;
                    SetTenantId(obj, azureCredential.TenantId);
                    
                    // This cast requires an Azure application credential to arrive inside an
                    // AzureADDomainConnectionInfo; any other connection info type throws
                    // InvalidCastException here.
                    var azureADConnectionInfo = (AzureADDomainConnectionInfo) connectionInfo;
                    SetNationalCloud(obj, azureADConnectionInfo.NationalCloud);
                    break;
            }

            // These Puts and the type, tenant and cloud values set above are all committed
            // together by the single SetInfo below.
            obj.Put("userPrincipalName", userName);
            obj.Put("unicodePwd", password);
            obj.SetInfo();
        }

        /// <summary>
        /// Gets a SSL usage option for a managed domain.
        /// </summary>
        internal static ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM GetSslUsage(IAdmObject managedDomain) {
          if (managedDomain == null) {
            throw new ArgumentNullException("managedDomain");
          }

          // A missing attribute reads as 0, and the int is cast to the enum without a range check.
          int sslValue = managedDomain.GetAttributeValue<int>("adm-SslUsage", 0, false);
          return (ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM) sslValue;
        }

        /// <summary>
        /// Sets a SSL usage option for a managed domain.
        /// </summary>
        internal static void SetSslUsage(IAdmObject managedDomain, ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM sslUsage) {
          if (managedDomain == null) {
            throw new ArgumentNullException("managedDomain");
          }

          // The value is only staged with Put; the caller must call SetInfo.
          managedDomain.Put("adm-SslUsage", (int) sslUsage);
        }

        /// <summary>
        /// Gets a managed domain name : for non-pipelined object gets the DN leaf value,
        /// for pipelined object gets the 'dc' attribute value.
        /// </summary>
        /// <param name="managedDomainObj">The managed domain object.</param>
        internal static string GetDomainName(IAdmObject managedDomainObj) {
            // For a DN-bound object the name is the leaf RDN value, e.g. a DN whose leaf is
            // "DC=corp.local" yields "corp.local"; no attribute read is needed.
            if (managedDomainObj.ObjectInfo.Path.PathType == AdsPathType.DN) {
                DN dn = new DN(managedDomainObj.ObjectInfo.Path.DN);
                return dn.Leaf.Value;
            }
            // Otherwise the 'dc' attribute is read from the non-pipelined object.
            return (string) managedDomainObj.AsNonPipelined().Get("dc");
        }

        /// <summary>
        ///     Gets a managed domain type.
        /// </summary>
        internal static DirectoryType GetDomainType(IAdmObject managedDomain) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");

            int typeValue = managedDomain.GetAttributeValue<int>("adm-DirectoryType", 0, false);
            // zero P1 value means yet not initialized value for managed domain types, that should be OnPremise
            if (typeValue == 0) {
                return Directory.DirectoryType.OnPremise;
            }

            // Any non-zero value is cast straight to DirectoryType without validation.
            return (Directory.DirectoryType) typeValue;
        }

        /// <summary>
        ///     Sets the domain type for managed domain.
        /// </summary>
        internal static void SetDomainType(IAdmObject managedDomain, DirectoryType domainType) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");

            managedDomain.Put("adm-DirectoryType", (int) domainType);
        }

        /// <summary>
        ///     Returns tenant name for the Azure AD managed domain.
        /// </summary>
        internal static string GetTenantName(IAdmObject managedDomain) {
            // The tenant name comes from the managed-domain configuration looked up by name, not
            // from an attribute of this object.
            ManagedDomain managedDomainConfig =
                ManagedDomainServices.GetManagedDomain(GetDomainName(managedDomain));
            if (managedDomainConfig.DirectoryType != Directory.DirectoryType.AzureAD) {
                // Requesting a tenant name for a domain that is not Azure AD fails with a COM
                // exception carrying this fixed HRESULT.
                throw new ComExceptionBuilder(unchecked((int) 0x80005006), null).CreateException();
            }

            return ((AzureADManagedDomain) managedDomainConfig).TenantName;
        }

        /// <summary>
        /// Gets the display name for the managed domain.
        /// </summary>
        internal static string GetDisplayName(IAdmObject managedDomain) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");
            return managedDomain.GetAttributeValue<string>("displayName", null, false);
        }

        /// <summary>
        /// Sets the display name for the managed domain.
        /// </summary>
        internal static void SetDisplayName(IAdmObject managedDomain, string displayName) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");

            // Values reported by IsEmpty become null, so Put clears the attribute instead of
            // storing an empty string.
            if (displayName.IsEmpty()) {
                displayName = null;
            }

            managedDomain.Put("displayName", displayName);
        }

        /// <summary>
        /// Gets the tenant Id for the Azure AD managed domain.
        /// </summary>
        internal static Guid GetTenantId(IAdmObject managedDomain) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");
            // The tenant Id is stored as a string and converted to a Guid on each read.
            return AzureADUtils.ToObjectGuid(managedDomain.GetAttributeValue<string>("adm-DomainTenantId", null, false) );
        }

        /// <summary>
        /// Sets the tenant Id for the Azure AD managed domain.
        /// </summary>
        private static void SetTenantId(IAdmObject managedDomain, string displayName) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");
            // Despite the parameter name, the value written is the tenant Id passed in by
            // RegisterDomain, and it must not be null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(displayName, "displayName");

            managedDomain.Put("adm-DomainTenantId", displayName);
        }

        /// <summary>
        /// Gets a national cloud option for a managed domain.
        /// </summary>
        internal static AzureNationalCloud GetNationalCloud(IAdmObject managedDomain) {
          if (managedDomain == null) {
            throw new ArgumentNullException("managedDomain");
          }

          // An unset attribute reads as 0, which is the default national cloud value.
          return managedDomain.GetAttributeValue<AzureNationalCloud>("adm-DomainNationalCloud", 0, false);
        }

        /// <summary>
        /// Sets a national cloud option for a managed domain.
        /// </summary>
        private static void SetNationalCloud(IAdmObject managedDomain, AzureNationalCloud nationalCloud) {
          if (managedDomain == null) {
            throw new ArgumentNullException("managedDomain");
          }

          managedDomain.Put("adm-DomainNationalCloud", (int)nationalCloud);
        }

        /// <summary>
        /// Gets the object management options of Azure AD domain.
        /// </summary>
        internal static IAdmDomainSyncedObjectManagementOptions GetSyncedObjectManagement(IAdmObject managedDomain) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");
            return new AdmDomainSyncedObjectManagementOptions(
                managedDomain.GetAttributeValues<string>("adm-DomainSyncedObjectManagement", false));
        }

        /// <summary>
        /// Sets the object management options of Azure AD domain.
        /// </summary>
        internal static void SetSyncedObjectManagement(IAdmObject managedDomain, IAdmDomainSyncedObjectManagementOptions syncedObjectManagementOptions) {
            ExceptionHelper.ThrowIfNull(managedDomain, "managedDomain");
            ExceptionHelper.ThrowIfNull(syncedObjectManagementOptions, "syncedObjectManagementOptions");

            // A null result from the conversion clears the attribute; otherwise
            // ADS_PROPERTY_UPDATE replaces every existing value with the new set.
            string[] values = AdmDomainSyncedObjectManagementOptions.ConvertToPropertyValues(syncedObjectManagementOptions);
            if (values == null) {
                managedDomain.Put("adm-DomainSyncedObjectManagement", null);
                return;
            }

            managedDomain.PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                "adm-DomainSyncedObjectManagement",
                values);
        }

        /// <summary>
        /// Gets timestamp of last synced object.
        /// </summary>
        public static IADsLargeInteger GetLastSyncTime(IAdmObject admObj) {
            // The backend store is looked up through the pipelined form of the domain; a domain
            // with no store reports 0.
            var store = AzureADObjectBackendStore.GetStore(((IAdmManagedDomain) admObj).GetPipelined(false));
            if (store == null) {
                return new AdsLargeInteger(0);
            }

            // A store that has not recorded a timestamp also yields 0, so callers cannot tell "no
            // store" from "never synced".
            long? timestamp = store.GetLastSyncTimestamp();
            return timestamp == null
                ? new AdsLargeInteger(0)
                : new AdsLargeInteger(timestamp.Value);
        }

        /// <summary>
        /// Gets timestamp of last updating any of synced object.
        /// </summary>
        public static IADsLargeInteger GetLastSyncUpdateTime(IAdmObject admObj) {
            var store = AzureADObjectBackendStore.GetStore(((IAdmManagedDomain) admObj).GetPipelined(false));
            if (store == null) {
                return new AdsLargeInteger(0);
            }

            // Same fallbacks as GetLastSyncTime, but for the last update of any synced object.
            long? timestamp = store.GetLastSyncUpdateTimestamp();
            return timestamp == null
                ? new AdsLargeInteger(0)
                : new AdsLargeInteger(timestamp.Value);
        }

        public static string GetSyncOwnerServiceDnsHostName(IAdmObject admObject) {
            // Returns an empty string when no sync owner host is recorded.
            return admObject.GetAttributeValue("adm-SyncDataOwner", string.Empty, false);
        }

        public static void SetSyncOwnerServiceDnsHostName(IAdmObject admObject, string value) {
            admObject.Put("adm-SyncDataOwner", value);
        }

        public static bool GetSyncOwnerServicePermanent(IAdmObject admObject) {
            // False when the attribute is absent.
            return admObject.GetAttributeValue("adm-SyncDataOwnerPermanent", false, false);
        }

        public static void SetSyncOwnerServicePermanent(IAdmObject admObject, bool value) {
            admObject.Put("adm-SyncDataOwnerPermanent", value);
        }

        public static int GetSyncDataIntervalSec(IAdmObject admObject) {
            int? value = admObject.GetAttributeValue<int?>("adm-SyncDataIntervalSec", null, false);
            // A missing, zero or negative value falls back to the default, e.g. a stored -5 yields
            // 60 seconds.
            return value != null && value > 0
                ? value.Value
                : AzureADDefaultSyncDataIntervalSec;
        }

        public static void SetSyncDataIntervalSec(IAdmObject admObject, int value) {
            // Non-positive values clear the attribute rather than being stored, so the getter then
            // returns the default 60.
            if (value <= 0) {
                admObject.Put("adm-SyncDataIntervalSec", null);
                return;
            }

            admObject.Put("adm-SyncDataIntervalSec", value);
        }

        public static string? GetDefaultLocation(IAdmObject admObject, string name) {
            // Each value is a string parsed into a name and a DN; names are compared
            // case-insensitively and the first match wins.
            string[] locations = admObject.GetAttributeValues<string>("adm-DefaultLocations", false);
            if (locations != null) {
                foreach (string locationString in locations) {
                    DefaultLocationValue location = DefaultLocationValue.Parse(locationString);
                    if (StringComparer.OrdinalIgnoreCase.Equals(location.Name, name)) {
                        // A matching entry with no DN returns an empty string, which tells the
                        // caller that an entry exists, while null means there is no entry for that
                        // name.
                        return location.DN ?? string.Empty;
                    }
                }
            }

            return null;
        }

        public static void SetDefaultLocation(IAdmObject admObject, string name, string? value) {

            // If there has been multiple locations, replace the one for the specified role.
            // Otherwise add the new location.

            List<string> locations = new List<string>();

            // Existing values are copied into a list so that one entry can be replaced in place.
            string[] oldLocations = admObject.GetAttributeValues<string>("adm-DefaultLocations", false);
            if (oldLocations != null) {
                locations.AddRange(oldLocations);
            }

            bool found = false;
            for (int i = 0; i < locations.Count; i++) {
                DefaultLocationValue location = DefaultLocationValue.Parse(locations[i]);
                if (StringComparer.OrdinalIgnoreCase.Equals(location.Name, name)) {
                    // Only the first entry whose name matches case-insensitively is replaced; any
                    // later duplicates stay unchanged.
                    locations[i] = new DefaultLocationValue(name, value).ToString();
                    found = true;
                    break;
                }
            }

            if (!found) {
                // A name with no entry is appended, e.g. setting a name absent from two existing
                // entries gives three entries.
                locations.Add(new DefaultLocationValue(name, value).ToString());
            }

            // The whole list is written back with Put; the caller must still call SetInfo.
            admObject.Put("adm-DefaultLocations", locations.ToArray());
        }

        public static AzureADDomainSyncRoot? GetSyncRoot(IAdmObject admObject) {
            // The domain object must also implement IADsContainer, or this cast throws.
            var container = (IADsContainer) admObject;

            IAdmObject syncRootObj;
            try {
                // Any COMException from the lookup is treated as a missing sync root and gives
                // null, not an error.
                syncRootObj = (IAdmObject) container.GetObject(null, "CN=Sync Root");
            } catch (COMException) {
                // not found
                return null;
            }

            return new AzureADDomainSyncRoot(syncRootObj);
        }

        public static AzureADDomainSyncRoot EnsureSyncRootCreated(IAdmObject admObj) {
            var container = (IADsContainer) admObj;
            try {
                // An existing sync root is wrapped and returned; the setup steps below run only
                // when the lookup throws.
                return new AzureADDomainSyncRoot(
                    (IAdmObject) container.GetObject(null, "CN=Sync Root"));
            } catch (COMException) {
                // no sync root with given name, create a new one

                var syncRootObj = (IAdmObject) container.Create(
                    "adm-ManagedDomainSyncRoot", "CN=Sync Root");
                // The new child is committed before it is wrapped and its ownership is set up.
                syncRootObj.SetInfo();

                var syncRoot = new AzureADDomainSyncRoot(syncRootObj);
                // After creation, the new sync root is seized and then its successor is set, in
                // that order.
                syncRoot.SeizeSyncRoot(false);
                syncRoot.SetSuccessor();

                // Only the creation path sends a settings-changed notification; returning an
                // existing sync root sends none.
                ManagedDomainServices.NotifySettingsChanged((IAdmManagedDomain) admObj);
                return syncRoot;
            }
        }
    } // class AdmManagedDomainHelper
}
