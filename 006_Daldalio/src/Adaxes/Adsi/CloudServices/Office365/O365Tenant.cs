/*
 * Represents one Office 365 tenant's settings, built from explicit values, read from its directory
 * object, or copied from another tenant, and writes them back to a directory object.
 * SaveToAdmObject compares each value with the object's pipelined view and puts only the
 * differences. It commits the scalar attributes first, then the SKU list and domains, creating
 * missing SKU child objects and deleting leftover ones after that commit, and can also store the
 * credential. Other members derive the tenant's path under the configured top container from its
 * name, and use that path to search associated objects or to make sure the stamping task child
 * exists.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Every field except credential is readonly and the collections are read-only wrappers, so
    /// after construction only Credential can change.
    /// </summary>
    internal sealed class O365Tenant
    {
        /// <summary>
        /// Common name of the stamping task child that EnsureStampingTaskObjectCreated binds to or
        /// creates under the tenant object.
        /// </summary>
        public const string StampTaskObjectName = "AdmStampingTask";

        /// <summary>
        /// Win32 error code converted with ComHresult.FromWin32 and compared with a COM exception's
        /// ErrorCode to tell a missing stamping task object from other bind failures.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;


        /// <summary>
        /// Builds a tenant from given values, leaving Credential null. The SKU and domain sequences
        /// are copied into new lists, so later changes to the caller's collections don't reach this
        /// tenant; passing null for either throws from the List constructor.
        /// </summary>
        public O365Tenant(Guid id, string name, ActivityScope.ActivityScope associatedObjectsScope, IAdmO365TenantCompanyInfo companyInfo, int priority, bool synchronizePasswords, bool displayTemporaryPasswords, bool emailTemporaryPasswords, string temporaryPasswordsRecipients, IEnumerable<O365Sku> skus, IEnumerable<O365Domain> domains, bool? enableRemoteMailboxes, string remoteMailboxesRemoteRoutingAddress, bool? disableRemoteMailboxes, string sourceAnchor)
        {
            this.id = id;
            // A null scope becomes an empty one, so AssociatedObjectsScope is never null.
            if (associatedObjectsScope != null)
            {
                this.associatedObjectsScope = associatedObjectsScope;
            }
            else
            {
                this.associatedObjectsScope = new ActivityScope.ActivityScope(new ScopeItem[] { });
            }

            // The company info is wrapped in a new AdmO365TenantCompanyInfo rather than kept as
            // the caller's reference.
            this.companyInfo = new AdmO365TenantCompanyInfo(companyInfo);
            this.name = name;
            this.priority = priority;
            this.synchronizePasswords = synchronizePasswords;
            this.displayTemporaryPasswords = displayTemporaryPasswords;
            this.emailTemporaryPasswords = emailTemporaryPasswords;
            this.temporaryPasswordsRecipients = temporaryPasswordsRecipients;
            this.skus = new List<O365Sku>(skus).AsReadOnly();
            this.domains = new List<O365Domain>(domains).AsReadOnly();
            this.enableRemoteMailboxes = enableRemoteMailboxes;
            this.remoteMailboxesRemoteRoutingAddress = remoteMailboxesRemoteRoutingAddress;
            this.disableRemoteMailboxes = disableRemoteMailboxes;
            this.sourceAnchor = sourceAnchor;
        }


        /// <summary>
        /// Reads every setting from a tenant directory object, including its SKU children,
        /// serialized domains and any stored credential.
        /// </summary>
        public O365Tenant(IAdmObject admObject)
        {
            var idBytes = admObject.GetAttributeValue<byte[]>("adm-O365TenantGuid", null);
            // When the attribute is absent, id stays Guid.Empty.
            if (idBytes != null)
            {
                this.id = new Guid(idBytes);
            }

            this.companyInfo = AdmO365TenantHelper.GetCompanyInfo(admObject);
            this.name = AdmO365TenantHelper.GetTenantName(admObject);
            this.priority = AdmO365TenantHelper.GetPriority(admObject);
            this.synchronizePasswords = AdmO365TenantHelper.GetSynchronizePasswords(admObject);
            this.displayTemporaryPasswords = AdmO365TenantHelper.GetDisplayTemporaryPasswords(admObject);
            this.emailTemporaryPasswords = AdmO365TenantHelper.GetEmailTemporaryPasswords(admObject);
            this.temporaryPasswordsRecipients = AdmO365TenantHelper.GetTemporaryPasswordsRecipients(admObject);
            // An empty recipients value is normalised to null, so unset and empty look the same to
            // readers of TemporaryPasswordsRecipients.
            if (String.IsNullOrEmpty(temporaryPasswordsRecipients))
            {
                temporaryPasswordsRecipients = null;
            }

            var activityScopeItems = admObject.GetAttributeValues<string>("adm-ActivityScopeItems");
            // A missing attribute gives an empty scope instead of a null.
            if (activityScopeItems == null)
            {
                activityScopeItems = new string[]{};
            }
            this.associatedObjectsScope = new ActivityScope.ActivityScope(activityScopeItems);

            var skusArray = AdmO365TenantHelper.GetSkus(admObject);
            List<O365Sku> skus = new List<O365Sku>(skusArray.Length);
            // Each SKU proxy is cast to IAdmObject and wrapped in an O365Sku, keeping the
            // directory's order.
            foreach (IAdmO365Sku skuProx in skusArray)
            {
                O365Sku sku = new O365Sku((IAdmObject)skuProx);
                skus.Add(sku);
            }
            this.skus = skus.AsReadOnly();

            this.domains = LoadDomains(admObject);

            this.enableRemoteMailboxes = AdmO365TenantHelper.GetEnableRemoteMailboxes(admObject);
            this.remoteMailboxesRemoteRoutingAddress = AdmO365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(admObject);
            this.disableRemoteMailboxes = AdmO365TenantHelper.GetDisableRemoteMailboxes(admObject);
            this.sourceAnchor = AdmO365TenantHelper.GetSourceAnchor(admObject);

            // Null when TenantCredentialManager holds no credential for this object.
            this.credential = LoadCredential(admObject);
        }


        /// <summary>
        /// Copies another tenant so the copy can be handed out on its own: company info, every SKU
        /// and the credential get new instances, the domain list is a new list of the same
        /// O365Domain items, and the activity scope object is shared.
        /// </summary>
        public O365Tenant(O365Tenant prototype)
        {
            this.id = prototype.id;
            this.associatedObjectsScope = prototype.associatedObjectsScope;
            this.companyInfo = new AdmO365TenantCompanyInfo(prototype.CompanyInfo);
            this.name = prototype.name;
            this.priority = prototype.priority;
            this.synchronizePasswords = prototype.synchronizePasswords;
            this.displayTemporaryPasswords = prototype.displayTemporaryPasswords;
            this.emailTemporaryPasswords = prototype.emailTemporaryPasswords;
            this.temporaryPasswordsRecipients = prototype.temporaryPasswordsRecipients;
            var skusCopy = new List<O365Sku>(prototype.Skus.Count);
            foreach (var sku in prototype.Skus)
            {
                skusCopy.Add(new O365Sku(sku));
            }

            this.skus = skusCopy.AsReadOnly();
            this.domains = new List<O365Domain>(prototype.Domains).AsReadOnly();
            this.enableRemoteMailboxes = prototype.EnableRemoteMailboxes;
            this.remoteMailboxesRemoteRoutingAddress = prototype.RemoteMailboxesRemoteRoutingAddress;
            this.disableRemoteMailboxes = prototype.disableRemoteMailboxes;
            this.sourceAnchor = prototype.sourceAnchor;

            // A new NetworkCredential from the prototype's user name and secure password means
            // setting Credential on either tenant doesn't replace the other's.
            if (prototype.credential != null)
            {
                this.credential = new NetworkCredential(prototype.credential.UserName, prototype.credential.SecurePassword);
            }
        }


        public Guid Id
        {
            get { return this.id; }
        }


        public ActivityScope.ActivityScope AssociatedObjectsScope
        {
            get { return this.associatedObjectsScope; }
        }


        public IAdmO365TenantCompanyInfo CompanyInfo
        {
            get { return this.companyInfo; }
        }


        public string Name
        {
            get { return this.name; }
        }


        public int Priority
        {
            get { return this.priority; }
        }


        public bool SynchronizePasswords
        {
            get { return this.synchronizePasswords; }
        }


        public bool DisplayTemporaryPasswords
        {
            get { return this.displayTemporaryPasswords; }
        }


        public bool EmailTemporaryPasswords
        {
            get { return this.emailTemporaryPasswords; }
        }


        public string TemporaryPasswordsRecipients
        {
            get { return this.temporaryPasswordsRecipients; }
        }


        public ReadOnlyCollection<O365Sku> Skus
        {
            get { return this.skus; }
        }


        public ReadOnlyCollection<O365Domain> Domains
        {
            get { return this.domains; }
        }


        public bool? EnableRemoteMailboxes
        {
            get { return this.enableRemoteMailboxes; }
        }


        public bool? DisableRemoteMailboxes
        {
            get { return this.disableRemoteMailboxes; }
        }


        public string RemoteMailboxesRemoteRoutingAddress
        {
            get { return remoteMailboxesRemoteRoutingAddress; }
        }


        public string SourceAnchor
        {
            get { return sourceAnchor; }
        }

        /// <summary>
        /// The only settable member; SaveCredential, and SaveToAdmObject with saveCredential true,
        /// store whatever it holds and do nothing while it is null.
        /// </summary>
        public NetworkCredential Credential
        {
            get { return this.credential; }
            set { this.credential = value; }
        }


        /// <summary>
        /// True as soon as any SKU reports an Exchange service; false for a tenant without SKUs.
        /// </summary>
        public bool HasExchangeService()
        {
            foreach (O365Sku sku in this.skus)
            {
                if (sku.HasExchangeService())
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Writes this tenant into admObject. Current values come from the pipelined view, and only
        /// differing attributes are put on admObject. Leftover SKU objects are deleted only after
        /// the SKU list attribute that omits them has been committed.
        /// </summary>
        public void SaveToAdmObject(IAdmObject admObject, bool saveCredential)
        {
            IAdmObject pipelinedTenant = admObject.GetPipelined(false);

            bool admObjectChanged = false;
            Guid? currentTenantId = pipelinedTenant.GetGuidAttributeValue("adm-O365TenantGuid", false);
            // A missing stored GUID or a different one both lead to writing id as its byte array.
            if (currentTenantId == null || currentTenantId != id)
            {
                admObject.Put("adm-O365TenantGuid", id.ToByteArray());
                admObjectChanged = true;
            }

            // Company info is compared by value through AreEqual, not by reference.
            if (!AdmO365TenantCompanyInfo.AreEqual(AdmO365TenantHelper.GetCompanyInfo(pipelinedTenant), this.companyInfo))
            {
                AdmO365TenantHelper.SetCompanyInfo(admObject, this.companyInfo);
                admObjectChanged = true;
            }
            var currentName = AdmO365TenantHelper.GetTenantName(pipelinedTenant);
            // Strings are compared with ==, so null and an empty string count as different and
            // trigger a write.
            if (name != currentName)
            {
                AdmO365TenantHelper.SetTenantName(admObject, name);
                admObjectChanged = true;
            }

            if (AdmO365TenantHelper.GetPriority(pipelinedTenant) != priority)
            {
                AdmO365TenantHelper.SetPriority(admObject, priority);
                admObjectChanged = true;
            }
            if (AdmO365TenantHelper.GetSynchronizePasswords(pipelinedTenant) != synchronizePasswords)
            {
                AdmO365TenantHelper.SetSynchronizePasswords(admObject, synchronizePasswords);
                admObjectChanged = true;
            }
            if (AdmO365TenantHelper.GetDisplayTemporaryPasswords(pipelinedTenant) != displayTemporaryPasswords)
            {
                AdmO365TenantHelper.SetDisplayTemporaryPasswords(admObject, displayTemporaryPasswords);
                admObjectChanged = true;
            }
            if (AdmO365TenantHelper.GetEmailTemporaryPasswords(pipelinedTenant) != emailTemporaryPasswords)
            {
                AdmO365TenantHelper.SetEmailTemporaryPasswords(admObject, emailTemporaryPasswords);
                admObjectChanged = true;
            }
            if (AdmO365TenantHelper.GetTemporaryPasswordsRecipients(pipelinedTenant) != temporaryPasswordsRecipients)
            {
                AdmO365TenantHelper.SetTemporaryPasswordsRecipients(admObject, temporaryPasswordsRecipients);
                admObjectChanged = true;
            }

            // Nullable comparison treats null and false as different, so changing a tri-state
            // setting to or from null is written.
            bool? currentEnableRemoteMailboxes = AdmO365TenantHelper.GetEnableRemoteMailboxes(pipelinedTenant);
            if (this.enableRemoteMailboxes != currentEnableRemoteMailboxes)
            {
                AdmO365TenantHelper.SetEnableRemoteMailboxes(admObject, this.enableRemoteMailboxes);
                admObjectChanged = true;
            }

            string currentRemoteMailboxesRemoteRoutingAddress = AdmO365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(pipelinedTenant);
            if (this.remoteMailboxesRemoteRoutingAddress != currentRemoteMailboxesRemoteRoutingAddress)
            {
                AdmO365TenantHelper.SetRemoteMailboxesRemoteRoutingAddress(admObject, this.remoteMailboxesRemoteRoutingAddress);
                admObjectChanged = true;
            }

            bool? currentDisableRemoteMailboxes = AdmO365TenantHelper.GetDisableRemoteMailboxes(pipelinedTenant);
            if (this.disableRemoteMailboxes != currentDisableRemoteMailboxes)
            {
                AdmO365TenantHelper.SetDisableRemoteMailboxes(admObject, this.disableRemoteMailboxes);
                admObjectChanged = true;
            }

            string currentSourceAnchor = AdmO365TenantHelper.GetSourceAnchor(pipelinedTenant);
            if (this.sourceAnchor != currentSourceAnchor)
            {
                AdmO365TenantHelper.SetSourceAnchor(admObject, this.sourceAnchor);
                admObjectChanged = true;
            }


            // The first commit covers only the scalar attributes and is skipped when none of them
            // differed.
            if (admObjectChanged)
            {
                admObject.SetInfo();
            }

            // Reset so the second commit reflects only the SKU list and domains.
            admObjectChanged = false;

            bool atLeastOneSkuCreated = false;
            IAdmO365Sku[] currentAdmSkus = AdmO365TenantHelper.GetSkus(pipelinedTenant);
            // Existing SKU children are indexed by DN; entries still here after the loop belong to
            // SKUs this tenant no longer has. Add throws if two children report the same DN.
            Dictionary<DN, IAdmObject> currentSkusByDn = new Dictionary<DN,IAdmObject>(currentAdmSkus.Length);
            foreach (IAdmObject currentAdmSku in currentAdmSkus)
            {
                currentSkusByDn.Add(currentAdmSku.ObjectInfo.DN, currentAdmSku);
            }

            DN containerDN = admObject.ObjectInfo.DN;
            var tenantAsContainer = (IADsContainer)admObject;            
            var adminSkusAttribute = new List<object>();
            foreach (O365Sku sku in skus)
            {
                // The SKU's DN is the tenant's DN with cn=<SkuPartNumber> as its leaf, so a part
                // number of ABC maps to cn=ABC under the tenant.
                DN skuDN = new DN(containerDN);
                Rdn skuRdn = new Rdn("cn", sku.SkuPartNumber);
                skuDN.AddLeaf(skuRdn);
                IAdmObject adminSkuObject;
                // A matched SKU is removed from the dictionary so it survives the deletion pass;
                // an unmatched one is created as a new adm-O365Sku child.
                if (currentSkusByDn.TryGetValue(skuDN, out adminSkuObject))
                {
                    currentSkusByDn.Remove(skuDN);
                }
                else
                {
                    const string skuClass = "adm-O365Sku";
                    string skuRdnStr = skuRdn.ToString();
                    adminSkuObject = (IAdmObject)tenantAsContainer.Create(skuClass, skuRdnStr);
                    atLeastOneSkuCreated = true;
                }

                // Both reused and new SKU objects receive the SKU's current values, and its DN is
                // added to the list in this tenant's SKU order.
                sku.SaveToAdmObject(adminSkuObject);
                adminSkusAttribute.Add(skuDN.ToString());
            }

            // The SKU list attribute is rewritten only when the set of DNs changed. Example: the
            // stored SKUs are A and B and the tenant has A and C; C is created, B stays in the
            // dictionary, and the attribute becomes A, C.
            if (atLeastOneSkuCreated || currentSkusByDn.Count > 0)
            {
                admObject.Put("adm-O365TenantSkus", adminSkusAttribute.ToArray());
                admObjectChanged = true;
            }

            // SequenceEqual compares in order using O365Domain equality, so a reordered list also
            // counts as a change and is reserialized as XML through O365DomainsHolder.
            var currentDomains = LoadDomains(pipelinedTenant);
            if (!currentDomains.SequenceEqual(this.domains))
            {
                string serializedDomains = XmlSerializationHelper.SerializeObjectByXmlSerializer(new O365DomainsHolder(this.domains));
                admObject.Put("adm-O365TenantDomains", serializedDomains);
                admObjectChanged = true;
            }

            // Second commit for the SKU list and domains, skipped when neither changed.
            if (admObjectChanged)
            {
                admObject.SetInfo();
            }

            // SKU objects not matched above are deleted with their subtree, after the attribute
            // listing the kept SKUs has been committed.
            foreach (var skuKeyValuePair in currentSkusByDn)
            {
                var skuAdsi = (IADsDeleteOps)skuKeyValuePair.Value;
                skuAdsi.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
            }

            if (saveCredential)
            {
                SaveCredential(admObject);
            }
        }


        /// <summary>
        /// Stores the credential through TenantCredentialManager; a null credential leaves whatever
        /// is stored untouched.
        /// </summary>
        public void SaveCredential(IAdmObject admObject)
        {
            if (this.credential != null)
            {
                TenantCredentialManager.Instance.SetCredential(admObject, this.credential);
            }
        }


        /// <summary>
        /// The tenant's object sits directly under the configured top container with cn set to the
        /// tenant name, so the path follows Name.
        /// </summary>
        public AdsPath BuildPathForDirectoryObject()
        {
            Rdn tenantRdn = new Rdn("cn", this.name);

            AdsPath tenantPath = O365ConfigurationSettings.Instance.TopContainerPath.CreateChildPath(tenantRdn.ToString());
            return tenantPath;
        }


        /// <summary>
        /// Binds to the tenant's directory object and takes the searcher it returns for associated
        /// objects; the cast throws if that searcher is not a DirectorySearcher.
        /// </summary>
        public DirectorySearcher GetAssociatedObjectsSearcher(string[] propertiesToFetch)
        {
            DirectorySearcher result = (DirectorySearcher)((IAdmO365Tenant)AdmObjectBinder.BindToObject(BuildPathForDirectoryObject(), null, false, null)).FindAssociatedObjects();

            // With a property list, objectClass and objectGuid are always loaded alongside it;
            // with null, the searcher's property list is left as returned.
            if (propertiesToFetch != null)
            {
                result.SearchParameters.PropertiesToLoad.Add("objectClass");
                result.SearchParameters.PropertiesToLoad.Add("objectGuid");                
                foreach (string property in propertiesToFetch)
                {
                    result.SearchParameters.PropertiesToLoad.Add(property);
                }
            }

            // Paging is set in both cases, at 500 entries a page.
            result.SearchParameters.PageSize = 500;

            return result;
        }


        /// <summary>
        /// Returns the stamping task child, binding to it when it exists and creating and
        /// committing it otherwise.
        /// </summary>
        public IAdmObject EnsureStampingTaskObjectCreated()
        {
            AdsPath stampTaskParent = BuildPathForDirectoryObject();
            AdsPath stampTaskPath = stampTaskParent.CreateChildPath("cn=" + StampTaskObjectName);

            try
            {
                return AdmObjectBinder.BindToObject(stampTaskPath);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only the no-such-object error falls through to creation; any other COM failure
                // is rethrown.
                if (e.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    throw;
                }
            }

            IAdmObject container = AdmObjectBinder.BindToObject(stampTaskParent);
            IAdmObject stampingTaskObject = (IAdmObject)((IADsContainer)container).Create("adm-O365TenantStampTask", "cn=" + StampTaskObjectName);
            stampingTaskObject.SetInfo();

            // Only for a tenant with a credential is the new task object's cross-service sync root
            // seized before it is returned; an existing object is returned without this step.
            if (this.credential != null)
            {
                CrossServiceSyncRoot syncRoot = new CrossServiceSyncRoot(stampingTaskObject);
                syncRoot.SeizeSyncRoot();
            }

            return stampingTaskObject;
        }


        /// <summary>
        /// A missing or empty attribute yields an empty collection; otherwise the XML is
        /// deserialized through O365DomainsHolder.
        /// </summary>
        private static ReadOnlyCollection<O365Domain> LoadDomains(IAdmObject admObject)
        {
            string serializedDomains = admObject.GetAttributeValue<string>("adm-O365TenantDomains", null);
            O365Domain[] domains;
            if (String.IsNullOrEmpty(serializedDomains))
            {
                domains = new O365Domain[] { };
            }
            else
            {
                domains = XmlSerializationHelper.DeserializeObjectByXmlSerializer<O365DomainsHolder>(serializedDomains).ToDomains();
            }

            return new ReadOnlyCollection<O365Domain>(domains);
        }


        /// <summary>
        /// Returns null when the credential manager reports none, discarding the out value.
        /// </summary>
        private static NetworkCredential LoadCredential(IAdmObject admObject)
        {
            NetworkCredential credential;
            bool available = TenantCredentialManager.Instance.TryGetCredential(admObject, out credential);
            if (!available)
            {
                return null;
            }

            return credential;
        }


        private readonly Guid id;
        private readonly ActivityScope.ActivityScope associatedObjectsScope;
        private readonly AdmO365TenantCompanyInfo companyInfo;
        private readonly string name;
        private readonly int priority;
        private readonly bool synchronizePasswords;
        private readonly bool displayTemporaryPasswords;
        private readonly bool emailTemporaryPasswords;
        private readonly string temporaryPasswordsRecipients;
        private readonly ReadOnlyCollection<O365Sku> skus;
        private readonly ReadOnlyCollection<O365Domain> domains;
        private readonly bool? enableRemoteMailboxes;
        private readonly bool? disableRemoteMailboxes;
        private readonly string remoteMailboxesRemoteRoutingAddress;
        private readonly string sourceAnchor;
        /// <summary>
        /// Not readonly, unlike the other fields, since Credential has a setter.
        /// </summary>
        private NetworkCredential credential;
    }
}
