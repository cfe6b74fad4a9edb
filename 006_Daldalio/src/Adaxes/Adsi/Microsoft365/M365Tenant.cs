/*
 * Represents one Microsoft 365 tenant's settings in memory: it is built from explicit values, read
 * from a directory object's adm-O365* attributes, or copied from another instance, and every field
 * except the credential is fixed after construction. SaveToAdmObject writes the values back,
 * putting only attributes that differ from the stored ones, then syncs the SKU child objects, the
 * domain XML and, if asked, the credential. The credential feeds GetApiParameters, the Exchange
 * Online probe and stamping-task creation. A static map shared by all instances caches the probe
 * result per tenant id and principal, so copies handed to callers reuse one result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal sealed class M365Tenant
{
    /// <summary>
    /// Builds a tenant from explicit values. A null scope becomes an empty scope, and the SKU and
    /// domain sequences are copied into new lists, so later changes to the caller's collections do
    /// not reach this instance. No credential is set here, so GetApiParameters throws, and Exchange
    /// Online counts as enabled whenever an Exchange SKU exists, until Credential is assigned.
    /// </summary>
    public M365Tenant(Guid id, string name, ActivityScope.ActivityScope associatedObjectsScope, IAdmM365TenantCompanyInfo companyInfo,
        int priority, bool synchronizePasswords, bool displayTemporaryPasswords, bool emailTemporaryPasswords,
        string temporaryPasswordsRecipients, IEnumerable<M365Sku> skus,
        IEnumerable<M365Domain> domains, bool? enableRemoteMailboxes = null,
        string remoteMailboxesRemoteRoutingAddress = null, bool? disableRemoteMailboxes = null, string sourceAnchor = null,
        ADM_M365NATIONALCLOUD_ENUM nationalCloud = ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_DEFAULT, bool? preCreateSyncedObjectEnabled = null)
    {
        this.id = id;
        this.associatedObjectsScope = associatedObjectsScope ?? new ActivityScope.ActivityScope(Array.Empty<ScopeItem>());
        this.companyInfo = new AdmM365TenantCompanyInfo(companyInfo);
        this.name = name;
        this.priority = priority;
        this.synchronizePasswords = synchronizePasswords;
        this.displayTemporaryPasswords = displayTemporaryPasswords;
        this.emailTemporaryPasswords = emailTemporaryPasswords;
        this.temporaryPasswordsRecipients = temporaryPasswordsRecipients;
        this.skus = new List<M365Sku>(skus).AsReadOnly();
        this.domains = new List<M365Domain>(domains).AsReadOnly();
        this.enableRemoteMailboxes = enableRemoteMailboxes;
        this.remoteMailboxesRemoteRoutingAddress = remoteMailboxesRemoteRoutingAddress;
        this.disableRemoteMailboxes = disableRemoteMailboxes;
        this.sourceAnchor = sourceAnchor;
        this.nationalCloud = nationalCloud;
        this.preCreateSyncedObjectEnabled = preCreateSyncedObjectEnabled;
    }

    /// <summary>
    /// Reads a tenant from its directory object. Every value comes from the object's attributes
    /// through AdmM365TenantHelper or AdsiHelper, and the credential is loaded last through
    /// M365TenantCredential.Load.
    /// </summary>
    public M365Tenant(IAdmObject admObject)
    {
        byte[] guidBytes =
            AdsiHelper.GetAttributeValue<byte[]>(admObject, "adm-O365TenantGuid", null, false);
        // When adm-O365TenantGuid is absent the id stays Guid.Empty.
        if (guidBytes != null)
        {
            this.id = new Guid(guidBytes);
        }
        this.companyInfo = AdmM365TenantHelper.GetCompanyInfo(admObject);
        this.name = AdmM365TenantHelper.GetTenantName(admObject);
        this.priority = AdmM365TenantHelper.GetPriority(admObject);
        this.synchronizePasswords = AdmM365TenantHelper.GetSynchronizePasswords(admObject);
        this.displayTemporaryPasswords = AdmM365TenantHelper.GetDisplayTemporaryPasswords(admObject);
        this.emailTemporaryPasswords = AdmM365TenantHelper.GetEmailTemporaryPasswords(admObject);
        this.temporaryPasswordsRecipients = AdmM365TenantHelper.GetTemporaryPasswordsRecipients(admObject);
        // An empty recipients string is stored as null, so an empty attribute and a missing one
        // give the same in-memory value.
        if (string.IsNullOrEmpty(this.temporaryPasswordsRecipients))
        {
            this.temporaryPasswordsRecipients = null;
        }
        // A missing adm-ActivityScopeItems attribute gives an empty scope rather than null.
        string[] associatedObjects = AdsiHelper.GetAttributeValues<string>(
            admObject, "adm-ActivityScopeItems", false) ?? Array.Empty<string>();
        this.associatedObjectsScope = new ActivityScope.ActivityScope(associatedObjects);
        IAdmM365Sku[] skus = AdmM365TenantHelper.GetSkus(admObject);
        var skuObjects = new List<M365Sku>(skus.Length);
        // Each SKU interface is cast to IAdmObject and wrapped in an M365Sku, keeping the order
        // GetSkus returned.
        foreach (IAdmM365Sku sku in skus)
        {
            var skuObject = new M365Sku((IAdmObject)sku);
            skuObjects.Add(skuObject);
        }
        this.skus = skuObjects.AsReadOnly();
        this.domains = LoadDomains(admObject);
        this.enableRemoteMailboxes = AdmM365TenantHelper.GetEnableRemoteMailboxes(admObject);
        this.remoteMailboxesRemoteRoutingAddress =
            AdmM365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(admObject);
        this.disableRemoteMailboxes = AdmM365TenantHelper.GetDisableRemoteMailboxes(admObject);
        this.sourceAnchor = AdmM365TenantHelper.GetSourceAnchor(admObject);
        this.nationalCloud = AdmM365TenantHelper.GetNationalCloud(admObject);
        this.preCreateSyncedObjectEnabled = AdmM365TenantHelper.GetPreCreateSyncedObjectEnabled(admObject);
        this.credential = M365TenantCredential.Load(admObject);
    }

    /// <summary>
    /// Copy constructor used by the cache to hand out instances. SKUs are copied one by one through
    /// the M365Sku copy constructor and the company info is wrapped anew, but the activity scope is
    /// the same instance as the prototype's, and the domain list is a new list holding the
    /// prototype's items. The credential is cloned only when present; otherwise it stays null.
    /// </summary>
    public M365Tenant(M365Tenant prototype)
    {
        this.id = prototype.id;
        this.associatedObjectsScope = prototype.associatedObjectsScope;
        var domainsPrototype = prototype.Domains;
        this.domains = new List<M365Domain>(domainsPrototype).AsReadOnly();
        this.companyInfo = new AdmM365TenantCompanyInfo(prototype.CompanyInfo);
        this.name = prototype.name;
        this.priority = prototype.priority;
        this.synchronizePasswords = prototype.synchronizePasswords;
        this.displayTemporaryPasswords = prototype.displayTemporaryPasswords;
        this.emailTemporaryPasswords = prototype.emailTemporaryPasswords;
        this.temporaryPasswordsRecipients = prototype.temporaryPasswordsRecipients;
        var skusPrototype = prototype.Skus;
        var skusList = new List<M365Sku>(skusPrototype.Count);
        foreach (M365Sku sku in skusPrototype)
        {
            skusList.Add(new M365Sku(sku));
        }
        this.skus = skusList.AsReadOnly();
        this.enableRemoteMailboxes = prototype.EnableRemoteMailboxes;
        this.remoteMailboxesRemoteRoutingAddress = prototype.RemoteMailboxesRemoteRoutingAddress;
        this.disableRemoteMailboxes = prototype.disableRemoteMailboxes;
        this.sourceAnchor = prototype.sourceAnchor;
        this.nationalCloud = prototype.nationalCloud;
        this.preCreateSyncedObjectEnabled = prototype.preCreateSyncedObjectEnabled;
        if (prototype.credential != null)
        {
            this.credential = prototype.credential.Clone();
        }
    }

    public Guid Id => this.id;

    public ActivityScope.ActivityScope AssociatedObjectsScope => this.associatedObjectsScope;

    public IAdmM365TenantCompanyInfo CompanyInfo => this.companyInfo;

    public string Name => this.name;

    public int Priority => this.priority;

    public bool SynchronizePasswords => this.synchronizePasswords;

    public bool DisplayTemporaryPasswords => this.displayTemporaryPasswords;

    public bool EmailTemporaryPasswords => this.emailTemporaryPasswords;

    public string TemporaryPasswordsRecipients =>
        this.temporaryPasswordsRecipients;

    public ReadOnlyCollection<M365Sku> Skus => this.skus;

    public ReadOnlyCollection<M365Domain> Domains => this.domains;

    public bool? EnableRemoteMailboxes => this.enableRemoteMailboxes;

    public bool? DisableRemoteMailboxes => this.disableRemoteMailboxes;

    public string RemoteMailboxesRemoteRoutingAddress => this.remoteMailboxesRemoteRoutingAddress;

    public string SourceAnchor => this.sourceAnchor;

    public ADM_M365NATIONALCLOUD_ENUM NationalCloud => this.nationalCloud;

    /// <summary>
    /// The only mutable member; replacing it changes which principal the Exchange Online probe and
    /// GetApiParameters use.
    /// </summary>
    public M365TenantCredential Credential
    {
        get => this.credential;
        set => this.credential = value;
    }

    /// <summary>
    /// An explicit setting wins; when it is null the value follows the company's
    /// DirectorySynchronizationEnabled flag.
    /// </summary>
    public bool PreCreateSyncedObjectEnabled =>
        this.preCreateSyncedObjectEnabled ?? CompanyInfo.DirectorySynchronizationEnabled;

    /// <summary>
    /// Resolves in three steps: no SKU with an Exchange service gives false, no credential gives
    /// true without a probe, otherwise the per-tenant map is consulted. A cached entry counts only
    /// if it was recorded for the same principal id, so a credential with another principal forces
    /// a new probe.
    /// </summary>
    public bool IsExchangeOnlineEnabled
    {
        get
        {
            if (!HasExchangeService())
            {
                return false;
            }
            if (credential == null)
            {
                return true;
            }
            var principalId = credential.PrincipalId;
            bool enabled;
            lock (exchangeEnabledMap)
            {
                if (exchangeEnabledMap.TryGetValue(id, out ExchangeEnabledInfo info)
                    && principalId == info.PrincipalId)
                {
                    return info.Enabled;
                }
            }
            // The probe runs outside the lock, so two threads may both probe the same tenant; the
            // later write replaces the earlier entry.
            enabled = !DetermineExchangeOnlineDisabled();
            lock (exchangeEnabledMap)
            {
                exchangeEnabledMap[id] = new ExchangeEnabledInfo(enabled, principalId);
            }
            return enabled;
        }
    }

    /// <summary>
    /// Sorts a copy, since the read-only collection cannot be reordered; the order comes from
    /// M365SkuComparer.Instance.
    /// </summary>
    public M365Sku[] GetSkusSorted()
    {
        var arr = new M365Sku[skus.Count];
        skus.CopyTo(arr, 0);
        Array.Sort(arr, M365SkuComparer.Instance);
        return arr;
    }

    /// <summary>
    /// Produces one license per enabled SKU, skipping disabled ones, each with one service
    /// assignment per service of that SKU in the same order. With no enabled SKUs the list is
    /// empty.
    /// </summary>
    public IList<AdmM365License> CreateLicenses()
    {
        var result = new List<AdmM365License>(Skus.Count);
        foreach (M365Sku sku in Skus)
        {
            if (!sku.Enabled)
            {
                continue;
            }
            var serviceAssignments =
                new AdmM365ServiceAssignment[sku.Services.Count];
            for (int i = 0; i < sku.Services.Count; i++)
            {
                serviceAssignments[i] = new AdmM365ServiceAssignment(sku.Services[i]);
            }
            result.Add(new AdmM365License(sku.ToAdmSkuInfo(), serviceAssignments));
        }
        return result;
    }

    /// <summary>
    /// Returns the name of the first domain marked initial, or null when none is marked or the list
    /// is empty.
    /// </summary>
    public string GetInitialDomain()
    {
        return domains.FirstOrDefault(domain => domain.IsInitial)?.Name;
    }

    /// <summary>
    /// Requires a credential; without one it throws a DirectoryComException whose HRESULT wraps
    /// Win32 code 8245. The national cloud travels with the credential into the parameters.
    /// </summary>
    public M365ApiParameters GetApiParameters()
    {
        if (credential == null)
        {
            throw new DirectoryComException(Microsoft365Strings.ErrorNoCredentialForTenant,
                ComHresult.FromWin32(8245));
        }
        return new M365ApiParameters(credential, nationalCloud, CreateM365ApiOptions.None);
    }

    /// <summary>
    /// Writes the values back in two committed batches. First each scalar attribute is compared
    /// with the value read from the object returned by GetPipelined and put only when different,
    /// with SetInfo called only if something changed. Then SKU children, the SKU list and the
    /// domain XML are updated and committed, dropped SKU children are deleted, and the credential
    /// is saved last when requested.
    /// </summary>
    public void SaveToAdmObject(IAdmObject admObject, bool saveCredential)
    {
        IAdmObject admObjectOld = AdsiHelper.GetPipelined<IAdmObject>(admObject, false);
        bool tenantChanged = false;
        Guid? oldId =
            AdsiHelper.GetGuidAttributeValue(admObjectOld, "adm-O365TenantGuid", false);
        // A missing stored GUID counts as a change, so the id is written on the first save.
        if (oldId == null || oldId.Value != id)
        {
            ((IADs)admObject).Put("adm-O365TenantGuid", id.ToByteArray());
            tenantChanged = true;
        }
        if (!AdmM365TenantCompanyInfo.AreEqual(AdmM365TenantHelper.GetCompanyInfo(admObjectOld), companyInfo))
        {
            AdmM365TenantHelper.SetCompanyInfo(admObject, companyInfo);
            tenantChanged = true;
        }
        string nameOld = AdmM365TenantHelper.GetTenantName(admObjectOld);
        if (name != nameOld)
        {
            AdmM365TenantHelper.SetTenantName(admObject, name);
            tenantChanged = true;
        }
        if (AdmM365TenantHelper.GetPriority(admObjectOld) != priority)
        {
            AdmM365TenantHelper.SetPriority(admObject, priority);
            tenantChanged = true;
        }
        if (AdmM365TenantHelper.GetSynchronizePasswords(admObjectOld) != synchronizePasswords)
        {
            AdmM365TenantHelper.SetSynchronizePasswords(admObject, synchronizePasswords);
            tenantChanged = true;
        }
        if (AdmM365TenantHelper.GetDisplayTemporaryPasswords(admObjectOld) != displayTemporaryPasswords)
        {
            AdmM365TenantHelper.SetDisplayTemporaryPasswords(admObject, displayTemporaryPasswords);
            tenantChanged = true;
        }
        if (AdmM365TenantHelper.GetEmailTemporaryPasswords(admObjectOld) != emailTemporaryPasswords)
        {
            AdmM365TenantHelper.SetEmailTemporaryPasswords(admObject, emailTemporaryPasswords);
            tenantChanged = true;
        }
        string temporaryPasswordsRecipientsOld = AdmM365TenantHelper.GetTemporaryPasswordsRecipients(admObjectOld);
        if (temporaryPasswordsRecipients != temporaryPasswordsRecipientsOld)
        {
            AdmM365TenantHelper.SetTemporaryPasswordsRecipients(admObject, temporaryPasswordsRecipients);
            tenantChanged = true;
        }
        bool? enableRemoteMailboxesOld = AdmM365TenantHelper.GetEnableRemoteMailboxes(admObjectOld);
        if (enableRemoteMailboxes != enableRemoteMailboxesOld)
        {
            AdmM365TenantHelper.SetEnableRemoteMailboxes(admObject, enableRemoteMailboxes);
            tenantChanged = true;
        }
        string remoteMailboxesRemoteRoutingAddressOld =
            AdmM365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(admObjectOld);
        if (remoteMailboxesRemoteRoutingAddress != remoteMailboxesRemoteRoutingAddressOld)
        {
            AdmM365TenantHelper.SetRemoteMailboxesRemoteRoutingAddress(admObject,
                remoteMailboxesRemoteRoutingAddress);
            tenantChanged = true;
        }
        bool? disableRemoteMailboxesOld = AdmM365TenantHelper.GetDisableRemoteMailboxes(admObjectOld);
        if (disableRemoteMailboxes != disableRemoteMailboxesOld)
        {
            AdmM365TenantHelper.SetDisableRemoteMailboxes(admObject, disableRemoteMailboxes);
            tenantChanged = true;
        }
        string sourceAnchorOld = AdmM365TenantHelper.GetSourceAnchor(admObjectOld);
        if (sourceAnchor != sourceAnchorOld)
        {
            AdmM365TenantHelper.SetSourceAnchor(admObject, sourceAnchor);
            tenantChanged = true;
        }
        ADM_M365NATIONALCLOUD_ENUM nationalCloudOld = AdmM365TenantHelper.GetNationalCloud(admObjectOld);
        // The national cloud is put directly as its integer value.
        if (nationalCloud != nationalCloudOld)
        {
            ((IADs)admObject).Put("adm-O365TenantNationalCloud", (int)nationalCloud);
            tenantChanged = true;
        }
        if (tenantChanged)
        {
            ((IADs)admObject).SetInfo();
        }
        // Cleared so the second SetInfo runs only for SKU or domain changes.
        tenantChanged = false;
        bool skusAdded = false;
        IAdmM365Sku[] skusOld = AdmM365TenantHelper.GetSkus(admObjectOld);
        // Existing SKU children keyed by DN; entries still in this map after the loop are SKUs no
        // longer configured.
        var skusOldMap = new Dictionary<DN, IAdmObject>(skusOld.Length);
        foreach (IAdmObject sku in skusOld)
        {
            skusOldMap.Add(sku.ObjectInfo.DN, sku);
        }
        DN containerDn = admObject.ObjectInfo.DN;
        var skusCnNames = new List<object>();
        var admObjectContainer = (IADsContainer)(object)admObject;
        foreach (M365Sku sku in skus)
        {
            // Each SKU lives at cn=<SkuPartNumber> under the tenant object, so two SKUs with the
            // same part number map to the same child.
            var dn = new DN(containerDn);
            var rdn = new Rdn("cn", sku.SkuPartNumber);
            dn.AddLeaf(rdn);
            IAdmObject skuAdmObject;
            // A matched child is reused and taken out of the map so it is not deleted later.
            if (skusOldMap.TryGetValue(dn, out skuAdmObject))
            {
                skusOldMap.Remove(dn);
            }
            else
            {
                // Any object already at that path is removed before creating the child, so Create
                // does not meet an entry that was absent from the old SKU list.
                AdsiHelper.DeleteEntryIfExist(new AdsPath(null, dn.ToString()));
                skuAdmObject = (IAdmObject)(object)admObjectContainer.Create("adm-O365Sku", rdn.ToString());
                skusAdded = true;
            }
            sku.SaveToAdmObject(skuAdmObject);
            skusCnNames.Add(dn.ToString());
        }
        // The SKU list attribute is rewritten only when a child was added or one was dropped;
        // reordering alone does not rewrite it. Example: old A and B, new B and C gives C created,
        // A left in the map, the list set to B and C, and A deleted below.
        if (skusAdded || skusOldMap.Count > 0)
        {
            ((IADs)admObject).Put("adm-O365TenantSkus", skusCnNames.ToArray());
            tenantChanged = true;
        }
        ReadOnlyCollection<M365Domain> domainsOld = LoadDomains(admObjectOld);
        // SequenceEqual is order-sensitive, so a reordered domain list is rewritten too.
        if (!domains.SequenceEqual(domainsOld))
        {
            string domainsXml = XmlSerializationHelper.SerializeObjectByXmlSerializer(
                new M365DomainsHolder(domains), false, false);
            ((IADs)admObject).Put("adm-O365TenantDomains", domainsXml);
            tenantChanged = true;
        }
        if (tenantChanged)
        {
            ((IADs)admObject).SetInfo();
        }
        // Dropped SKUs are deleted with their subtree only after the list attribute that no longer
        // names them has been committed.
        foreach (KeyValuePair<DN, IAdmObject> skuEntry in skusOldMap)
        {
            ((IADsDeleteOps)skuEntry.Value).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
        }
        // With saveCredential false the stored credential is left untouched.
        if (saveCredential)
        {
            SaveCredential(admObject);
        }
    }

    /// <summary>
    /// Does nothing when no credential is set.
    /// </summary>
    public void SaveCredential(IAdmObject admObject)
    {
        credential?.SaveTo(admObject);
    }

    /// <summary>
    /// The path depends on the tenant name, so a renamed tenant resolves to a different object.
    /// Example: the name Sales gives the child cn=Sales of the CloudServicesO365 container.
    /// </summary>
    public AdsPath BuildPathForDirectoryObject()
    {
        var rdn = new Rdn("cn", name);
        return BackendInfo.GetContainerPath("CloudServicesO365").CreateChildPath(rdn.ToString());
    }

    /// <summary>
    /// Binds to the tenant's directory object, asks it for its associated-objects searcher, appends
    /// any requested properties and sets paging to 500 entries per page. A null property array
    /// leaves the searcher's property list as returned.
    /// </summary>
    public DirectorySearcher GetAssociatedObjectsSearcher(string[] propertiesToFetch)
    {
        IAdmM365Tenant m365Tenant =
            (IAdmM365Tenant)AdmObjectBinder.BindToObject(BuildPathForDirectoryObject(), null, false, null);
        var directorySearcher = (DirectorySearcher)(object)m365Tenant.FindAssociatedObjects();
        if (propertiesToFetch != null)
        {
            directorySearcher.SearchParameters.PropertiesToLoad.AddRange(propertiesToFetch);
        }
        directorySearcher.SearchParameters.PageSize = 500;
        return directorySearcher;
    }

    /// <summary>
    /// Returns the existing stamping task child or creates it. Only a bind failure with the HRESULT
    /// from Win32 code 8240 leads to creation; any other COM error propagates.
    /// </summary>
    public IAdmObject EnsureStampingTaskObjectCreated()
    {
        AdsPath containerPath = BuildPathForDirectoryObject();
        AdsPath objectPath = containerPath.CreateChildPath("cn=" + StampTaskObjectName);
        try
        {
            return AdmObjectBinder.BindToObject(objectPath, null, false, null);
        }
        catch (COMException ce)
        {
            if (ce.ErrorCode != ComHresult.FromWin32(8240))
            {
                throw;
            }
        }
        IADsContainer taskContainer =
            (IADsContainer)AdmObjectBinder.BindToObject(containerPath, null, false, null);
        // The new task is committed before the sync root is seized, and seizing happens only when
        // the tenant has a credential.
        var task = (IAdmObject)taskContainer.Create("adm-O365TenantStampTask",
            "cn=" + StampTaskObjectName);
        ((IADs)task).SetInfo();
        if (credential != null)
        {
            new CrossServiceSyncRoot(task).SeizeSyncRoot(false);
        }
        return task;
    }

    /// <summary>
    /// True when any SKU reports an Exchange service; false for an empty SKU list.
    /// </summary>
    internal bool HasExchangeService()
    {
        foreach (M365Sku sku in skus)
        {
            if (sku.HasExchangeService())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Domains are stored as one XML string; a missing or empty attribute gives an empty
    /// collection.
    /// </summary>
    private static ReadOnlyCollection<M365Domain> LoadDomains(IAdmObject admObject)
    {
        var domainsXml =
            AdsiHelper.GetAttributeValue<string>(admObject, "adm-O365TenantDomains", null, false);
        M365Domain[] domains;
        if (string.IsNullOrEmpty(domainsXml))
        {
            domains = Array.Empty<M365Domain>();
        }
        else
        {
            domains = XmlSerializationHelper.DeserializeObjectByXmlSerializer<M365DomainsHolder>(domainsXml).ToDomains();
        }
        return new ReadOnlyCollection<M365Domain>(domains);
    }

    /// <summary>
    /// Returns true only when the Exchange Online test fails with
    /// M365ErrorCode.ExchangeOnlineMailboxServiceDisabled; success or any other failure counts as
    /// enabled. The using declaration disposes the executor on every path.
    /// </summary>
    private bool DetermineExchangeOnlineDisabled()
    {
        try
        {
            using IPowerShellCommandExecutor executor =
                ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(this, false);
            executor.Test();
            return false;
        }
        catch (M365Exception m365Exception)
        {
            return m365Exception.Code == M365ErrorCode.ExchangeOnlineMailboxServiceDisabled;
        }
        catch (Exception)
        {
            // Something went wrong => assume feature is enabled
            return false;
        }
    }

    private readonly Guid id;
    private readonly ActivityScope.ActivityScope associatedObjectsScope;
    private readonly AdmM365TenantCompanyInfo companyInfo;
    private readonly string name;
    private readonly int priority;
    private readonly bool synchronizePasswords;
    private readonly bool displayTemporaryPasswords;
    private readonly bool emailTemporaryPasswords;
    private readonly string temporaryPasswordsRecipients;
    private readonly ReadOnlyCollection<M365Sku> skus;
    private readonly ReadOnlyCollection<M365Domain> domains;
    private readonly bool? enableRemoteMailboxes;
    private readonly bool? disableRemoteMailboxes;
    private readonly string remoteMailboxesRemoteRoutingAddress;
    private readonly string sourceAnchor;
    private M365TenantCredential credential;
    private readonly ADM_M365NATIONALCLOUD_ENUM nationalCloud;
    private readonly bool? preCreateSyncedObjectEnabled;

    /// <summary>
    /// Static, so every instance, including cache copies of the same tenant, shares one result per
    /// tenant id; all access locks on the map itself.
    /// </summary>
    private static Dictionary<Guid, ExchangeEnabledInfo> exchangeEnabledMap =
        new Dictionary<Guid, ExchangeEnabledInfo>();

    /// <summary>
    /// Pairs a probe result with the principal id it was obtained for.
    /// </summary>
    private class ExchangeEnabledInfo
    {
        public bool Enabled { get; }

        public string PrincipalId { get; }

        public ExchangeEnabledInfo(bool enabled, string principalId)
        {
            Enabled = enabled;
            PrincipalId = principalId;
        }
    }

    /// <summary>
    /// Name of the stamping task child, used as cn=AdmStampingTask under the tenant's object.
    /// </summary>
    public const string StampTaskObjectName = "AdmStampingTask";
}
