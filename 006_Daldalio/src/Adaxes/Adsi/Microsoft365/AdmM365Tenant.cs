/*
 * Directory object class for "adm-O365Tenant" entries. Most settings are read and written through
 * AdmM365TenantHelper, and credential changes go through M365TenantManager. When a tenant is
 * created without a priority, or with -1, it is given a priority one step past the largest stored
 * value. After a successful modify or delete, the tenant manager's cache is reset so it does not
 * keep stale tenant data.
 */
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    [DirectoryObjectType("adm-O365Tenant")]
    public class AdmM365Tenant : AdmContainer, IAdmM365Tenant
    {
        /// <summary>
        /// The gap left between auto-assigned priorities. A new tenant gets the largest stored
        /// "adm-Priority" value plus this step.
        /// </summary>
        internal const int PriorityStep = 10;

        private const string AttrNamePriority = "adm-Priority";

        /// <summary>
        /// Pairs this class with its pipelined type and its interface; one instance is shared by
        /// all tenants.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof(AdmM365TenantPipelined), typeof(IAdmM365Tenant));
        /// <summary>
        /// Filled in lazily by AssociatedScopeItems and reused after that.
        /// </summary>
        private AdmCollectionBase associatedScopeItems;

        // Constructors ................................................................................................

        public AdmM365Tenant()
        {
        }

        public AdmM365Tenant(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        // Public properties ...............................................................................................


        public Guid TenantId
        {
            get { return AdmM365TenantHelper.GetTenantId(this); }
        }

        public ADM_M365NATIONALCLOUD_ENUM NationalCloud
        {
            get { return AdmM365TenantHelper.GetNationalCloud(this); }
        }

        public IAdmCollection AssociatedScopeItems
        {
            // The first access builds the collection through the helper, and later accesses return
            // that same instance.
            get { return this.associatedScopeItems ?? (this.associatedScopeItems = AdmM365TenantHelper.CreateAssociatedScopeItems(this)); }
        }
        public IAdmM365TenantCompanyInfo CompanyInfo
        {
            get { return AdmM365TenantHelper.GetCompanyInfo(this); }
        }

        public string TenantName
        {
            get { return AdmM365TenantHelper.GetTenantName(this); }
            set { AdmM365TenantHelper.SetTenantName(this, value); }
        }

        public int Priority
        {
            get { return AdmM365TenantHelper.GetPriority(this); }
            set { AdmM365TenantHelper.SetPriority(this, value); }
        }

        public bool SynchronizePasswords
        {
            get { return AdmM365TenantHelper.GetSynchronizePasswords(this); }
            set { AdmM365TenantHelper.SetSynchronizePasswords(this, value); }
        }

        public bool DisplayTemporaryPasswords
        {
            get { return AdmM365TenantHelper.GetDisplayTemporaryPasswords(this); }
            set { AdmM365TenantHelper.SetDisplayTemporaryPasswords(this, value); }
        }

        public bool EmailTemporaryPasswords
        {
            get { return AdmM365TenantHelper.GetEmailTemporaryPasswords(this); }
            set { AdmM365TenantHelper.SetEmailTemporaryPasswords(this, value); }
        }

        public string TemporaryPasswordsRecipients
        {
            get { return AdmM365TenantHelper.GetTemporaryPasswordsRecipients(this); }
            set { AdmM365TenantHelper.SetTemporaryPasswordsRecipients(this, value); }
        }

        public IAdmM365Sku[] Skus
        {
            get { return AdmM365TenantHelper.GetSkus(this); }
        }

        public string UserName
        {
            get { return AdmM365TenantHelper.GetUserName(this); }
        }

        /// <summary>
        /// Builds a searcher from the helper's search parameters, using this object's client
        /// context.
        /// </summary>
        public object FindAssociatedObjects()
        {
            return DirectorySearcherBuilder.WithParameters(
                AdmM365TenantHelper.GetFindAssociatedObjectsSearchParams(this),
                    ObjectInfo.ClientContext, false).Build();
        }

        public void ReloadData()
        {
            AdmM365TenantHelper.ReloadData(this);
        }

        /// <summary>
        /// A null credential throws before the manager is reached. checkOnlyArg is passed through
        /// to the manager unchanged.
        /// </summary>
        public virtual void SetCredentials(IAdmM365TenantCredential newCredentialArg, bool checkOnlyArg)
        {
            if (newCredentialArg == null)
            {
                throw new ArgumentNullException(nameof(newCredentialArg));
            }

            M365TenantManager.Instance.SetTenantCredential(this, newCredentialArg, checkOnlyArg);
        }

        public IAdmM365TenantCredential GetCredential()
        {
            return AdmM365TenantHelper.GetCredential(this);
        }

        /// <summary>
        /// Makes a credential object of the given type without reading or changing this tenant.
        /// </summary>
        public IAdmM365TenantCredential CreateCredential(ADM_M365TENANT_CREDTYPE_ENUM credentialTypeArg)
        {
            return AdmM365TenantHelper.CreateCredentials(credentialTypeArg);
        }

        /// <summary>
        /// Typed as object so callers can see null when the value is unset. A stored value comes
        /// back as a boxed bool. The setter unboxes to bool?, so any value other than null or a
        /// bool throws InvalidCastException.
        /// </summary>
        public object EnableRemoteMailboxes
        {
            get
            {
                bool? value = AdmM365TenantHelper.GetEnableRemoteMailboxes(this);
                if (value != null)
                {
                    return (bool)value;
                }
                return null;
            }
            set { AdmM365TenantHelper.SetEnableRemoteMailboxes(this, (bool?)value); }
        }

        public string RemoteMailboxesRemoteRoutingAddress
        {
            get { return AdmM365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(this); }
            set { AdmM365TenantHelper.SetRemoteMailboxesRemoteRoutingAddress(this, value); }
        }

        /// <summary>
        /// Same null and boxing rules as EnableRemoteMailboxes.
        /// </summary>
        public object DisableRemoteMailboxes
        {
            get
            {
                bool? value = AdmM365TenantHelper.GetDisableRemoteMailboxes(this);
                if (value != null)
                {
                    return (bool)value;
                }
                return null;
            }
            set { AdmM365TenantHelper.SetDisableRemoteMailboxes(this, (bool?)value); }
        }

        public string SourceAnchor
        {
            get { return AdmM365TenantHelper.GetSourceAnchor(this); }
            set { AdmM365TenantHelper.SetSourceAnchor(this, value); }
        }

        /// <summary>
        /// The getter returns the helper's value as is. The setter has the same bool? unboxing rule
        /// as the remote mailbox flags.
        /// </summary>
        public object PreCreateSyncedObjectEnabled
        {
            get { return AdmM365TenantHelper.GetPreCreateSyncedObjectEnabled(this); }
            set { AdmM365TenantHelper.SetPreCreateSyncedObjectEnabled(this, (bool?)value); }
        }

        // Public overriden properties .....................................................................................

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        // Protected methods ...............................................................................................

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmM365TenantPipelined(this);
        }

        /// <summary>
        /// The tenant gets an automatic priority when "adm-Priority" is not among the properties to
        /// write, or when its value is -1. If the value cannot be read as an int, the
        /// InvalidCastException is swallowed and the given value is kept. For example, existing
        /// tenants at 10, 20 and 30 make a new tenant 40, and with no tenants it becomes 0 + 10 =
        /// 10.
        /// </summary>
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            if (writePropertiesContext == null)
            {
                throw new ArgumentNullException(nameof(writePropertiesContext));
            }

            bool setPriorityToLowest = false;

            if (!writePropertiesContext.PropertiesToWrite.ContainsKey(AttrNamePriority))
            {
                setPriorityToLowest = true;
            }
            else
            {
                PropertyModification priorityModification = writePropertiesContext.PropertiesToWrite[AttrNamePriority];
                try
                {
                    if (priorityModification.GetValue<int>() == -1)
                    {
                        setPriorityToLowest = true;
                    }
                }
                catch (InvalidCastException)
                {
                }
            }

            if (setPriorityToLowest)
            {
                // get the lowest priority and assign it to new tenant
                int lowestPriority = GetLowestPriority();
                // Replaces any priority change already queued with a single integer update.
                var priorityModification =
                    new PropertyModification(AttrNamePriority, ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { lowestPriority + PriorityStep });
                writePropertiesContext.PropertiesToWrite[AttrNamePriority] = priorityModification;
            }
            // The base create runs after the priority is settled, so the chosen value is part of
            // the same write.
            base.CreateObject(writePropertiesContext);
        }

        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            // The cache is reset only after the base write returns, so a write that throws leaves
            // the cache as it was.
            base.ModifyObject(writePropertiesContext);

            M365TenantManager.Instance.Cache.Reset();
        }
        protected override void DeleteEntry(bool deleteSubtree)
        {
            // As with ModifyObject, the cache reset follows a delete that has succeeded.
            base.DeleteEntry(deleteSubtree);

            M365TenantManager.Instance.Cache.Reset();
        }

        // Private static methods ...........................................................................................

        private static int GetLowestPriority()
        {
            // Looks one level below the "CloudServicesO365" container for tenant objects, sorted
            // by "adm-Priority" in descending order, with a size limit of 1. The first result
            // therefore holds the largest stored value. The method returns 0 when there is no
            // tenant, when that tenant lacks the attribute, or when enumeration throws a
            // COMException.
            var searchParams =
                DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("CloudServicesO365"))
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .SizeLimit(1).Sort(new AdmSortOption(AttrNamePriority, AdmSortDirection.Descending))
                .AddPropertiesToLoad(new[] { AttrNamePriority })
                .Criteria(new Directory.Criteria.Criteria().AddType("adm-O365Tenant"))
                .Build();

            try
            {
                foreach (AdmSearchResult result in searchParams)
                {
                    if (!result.Properties.Contains(AttrNamePriority))
                    {
                        return 0;
                    }

                    // The cast expects the stored value to be a boxed int.
                    return (int)result.Properties[AttrNamePriority].Value;
                }

                return 0;
            }
            catch (COMException)
            {
                return 0;
            }
        }
    }
}
