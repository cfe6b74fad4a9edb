/*
 * Represents an Exchange organization and loads its nine policy and dial-plan collections when it
 * is constructed. Each collection is loaded either by running one query operation per collection
 * or from builder lists the caller supplies. Each collection sits in a CollectionHolder, which
 * turns every loaded builder into an object parented to this organization; if the query fails, the
 * holder keeps the exception and an empty list. Once all holders exist, visitor walks build DN and
 * GUID lookup maps, which the TryGetObject overloads consult. Derived types supply the location,
 * feature support, server versions and display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal abstract class ExchangeOrganization : ExchangeConfigurationObject
{
    /// <summary>
    /// Copied from the builder by PreInit; when true, the query-based holders skip their queries
    /// and start empty.
    /// </summary>
    private bool isUnavailable;

    /// <summary>
    /// One holder per collection kind, each filled once in the constructor and never reloaded, so
    /// this instance does not see later directory changes.
    /// </summary>
    private readonly CollectionHolder<UMDialPlan, UMDialPlanBuilder> umDialPlansHolder;
    private readonly CollectionHolder<UMMailboxPolicy, UMMailboxPolicyBuilder> umMailboxPoliciesHolder;
    private readonly CollectionHolder<MailboxPolicy, MailboxPolicyBuilder> addressBookPoliciesHolder;
    private readonly CollectionHolder<MailboxPolicy, MailboxPolicyBuilder> managedFolderPoliciesHolder;
    private readonly CollectionHolder<MobileDevicesMailboxPolicy, MobileDevicesMailboxPolicyBuilder> mobileDevicesPoliciesHolder;
    private readonly CollectionHolder<MailboxPolicy, MailboxPolicyBuilder> owaPoliciesHolder;
    private readonly CollectionHolder<RetentionPolicy, RetentionPolicyBuilder> retentionPoliciesHolder;
    private readonly CollectionHolder<MailboxPolicy, MailboxPolicyBuilder> roleAssignmentPoliciesHolder;
    private readonly CollectionHolder<SharingPolicy, SharingPolicyBuilder> sharingPoliciesHolder;

    /// <summary>
    /// Both maps are filled once by InitQueriesDictionaries from a full walk of the organization
    /// and stay null until the constructor reaches its last step.
    /// </summary>
    private Dictionary<DN, ExchangeConfigurationObject> dn2ObjectMap;
    private Dictionary<Guid, ExchangeConfigurationObject> guid2ObjectMap;

    public const string MailboxManagedFolderPolicyContainerRdn = "CN=ELC Mailbox Policies";
    public const string UMPolicyContainerRdn = "CN=UM Mailbox Policies";
    public const string RetentionPoliciesContainerRdn = "CN=Retention Policies Container";

    /// <summary>
    /// The organization is the root of the configuration tree, so it reports itself; child objects
    /// such as servers reach it through their parents.
    /// </summary>
    public override ExchangeOrganization Organization => this;

    public abstract ExchangeLocation Location { get; }

    public abstract bool IsAccessibleViaLdap
    {
        get;
    }

    /// <summary>
    /// Recomputed by the derived class on every read rather than cached.
    /// </summary>
    public override string DisplayName => BuildDisplayName();

    protected ExchangeOrganization(ExchangeOrganizationBuilder objectBuilder)
        : base(objectBuilder)
    {
        // PreInit has to run before any holder is created, because the holder constructor reads
        // isUnavailable to decide whether to run its query. Because PreInit is virtual, a derived
        // override runs here, before the derived constructor body has executed.
        PreInit(objectBuilder);

        // Each operation is executed inside its holder's constructor, so building the organization
        // runs the nine queries in sequence, and a failing query does not abort construction.
        var dialPlansOp = new GetUMDialPlansOperation(this);
        umDialPlansHolder = new CollectionHolder<UMDialPlan, UMDialPlanBuilder>(dialPlansOp, this);

        var umPoliciesOp = new GetUMMailboxPoliciesOperation(this);
        umMailboxPoliciesHolder = new CollectionHolder<UMMailboxPolicy, UMMailboxPolicyBuilder>(umPoliciesOp, this);

        var addressBookPoliciesOp = new GetAddressBookPoliciesOperation(this);
        addressBookPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(addressBookPoliciesOp, this);

        var managedFolderMailboxPoliciesOp = new GetManagedFolderMailboxPoliciesOperation(this);
        managedFolderPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(managedFolderMailboxPoliciesOp, this);

        var mobilePoliciesOp = new GetMobileDevicesMailboxPoliciesOperation(this);
        mobileDevicesPoliciesHolder = new CollectionHolder<MobileDevicesMailboxPolicy, MobileDevicesMailboxPolicyBuilder>(mobilePoliciesOp, this);

        var owaPoliciesOp = new GetOwaMailboxPoliciesOperation(this);
        owaPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(owaPoliciesOp, this);

        var retentionPoliciesOp = new GetRetentionPoliciesOperation(this);
        retentionPoliciesHolder = new CollectionHolder<RetentionPolicy, RetentionPolicyBuilder>(retentionPoliciesOp, this);

        var roleAssignmentPoliciesOp = new GetRoleAssignmentPoliciesOperation(this);
        roleAssignmentPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(roleAssignmentPoliciesOp, this);

        var sharingPoliciesOp = new GetSharingPoliciesOperation(this);
        sharingPoliciesHolder = new CollectionHolder<SharingPolicy, SharingPolicyBuilder>(sharingPoliciesOp, this);

        // Must come last: the visitors read every collection, so all nine holders have to be
        // assigned first.
        InitQueriesDictionaries();
    }

    /// <summary>
    /// Builds the organization from already-loaded builder lists, so no query runs and no holder
    /// records an exception; isUnavailable is set but not consulted on this path. Each list must be
    /// non-null because the holder reads its Count, and an empty list gives an empty collection.
    /// </summary>
    internal ExchangeOrganization(ExchangeOrganizationBuilder objectBuilder,
        IList<UMDialPlanBuilder> dialPlanBuilders,
        IList<UMMailboxPolicyBuilder> umMailboxPolicyBuilders,
        IList<MailboxPolicyBuilder> addressBookPolicyBuilders,
        IList<MailboxPolicyBuilder> managedFolderPolicyBuilders,
        IList<MobileDevicesMailboxPolicyBuilder> mobileDevicesMailboxPolicyBuilders,
        IList<MailboxPolicyBuilder> owaPolicyBuilders,
        IList<RetentionPolicyBuilder> retentionPolicyBuilders,
        IList<MailboxPolicyBuilder> roleAssignmentPolicyBuilders,
        IList<SharingPolicyBuilder> sharingPolicyBuilders) : base(objectBuilder)
    {
        PreInit(objectBuilder);

        umDialPlansHolder = new CollectionHolder<UMDialPlan, UMDialPlanBuilder>(dialPlanBuilders, this);
        umMailboxPoliciesHolder = new CollectionHolder<UMMailboxPolicy, UMMailboxPolicyBuilder>(umMailboxPolicyBuilders, this);
        addressBookPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(addressBookPolicyBuilders, this);
        managedFolderPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(managedFolderPolicyBuilders, this);
        mobileDevicesPoliciesHolder = new CollectionHolder<MobileDevicesMailboxPolicy, MobileDevicesMailboxPolicyBuilder>(mobileDevicesMailboxPolicyBuilders, this);
        owaPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(owaPolicyBuilders, this);
        retentionPoliciesHolder = new CollectionHolder<RetentionPolicy, RetentionPolicyBuilder>(retentionPolicyBuilders, this);
        roleAssignmentPoliciesHolder = new CollectionHolder<MailboxPolicy, MailboxPolicyBuilder>(roleAssignmentPolicyBuilders, this);
        sharingPoliciesHolder = new CollectionHolder<SharingPolicy, SharingPolicyBuilder>(sharingPolicyBuilders, this);

        InitQueriesDictionaries();
    }

    public abstract bool AreAddressBookPoliciesSupported();

    public abstract bool AreManagedFolderMailboxPoliciesSupported();

    public abstract bool AreSharingPoliciesSupported();

    public abstract bool AreRoleAssignmentPoliciesSupported();

    public abstract bool AreRetentionPoliciesSupported();

    public abstract bool AreMobileDevicesMailboxPoliciesSupported();

    public abstract bool AreOwaMailboxPoliciesSupported();

    public abstract bool IsUnifiedMessagingSupported();

    public abstract ADM_EXCHANGE_VERSION[] GetServerVersions();

    protected abstract string BuildDisplayName();

    /// <summary>
    /// With suppressException false, a query failure recorded at construction is rethrown on every
    /// call; with true, the empty collection is returned instead.
    /// </summary>
    public ReadOnlyCollection<UMDialPlan> GetUMDialPlans(bool suppressException)
    {
        return umDialPlansHolder.GetCollection(suppressException);
    }

    /// <summary>
    /// Returns the first dial plan whose name matches under an ordinal, case-insensitive
    /// comparison, so a plan named Main is found by main. Returns null when nothing matches or when
    /// the load failed, because failures are suppressed here.
    /// </summary>
    public UMDialPlan GetUMDialPlan(string dialPlanName)
    {
        ReadOnlyCollection<UMDialPlan> dialPlans = GetUMDialPlans(true);
        if (dialPlans == null)
        {
            return null;
        }

        foreach (UMDialPlan candidate in dialPlans)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(candidate.Name, dialPlanName))
            {
                return candidate;
            }
        }
        return null;
    }

    public ReadOnlyCollection<UMMailboxPolicy> GetUMMailboxPolicies(bool suppressException)
    {
        return umMailboxPoliciesHolder.GetCollection(suppressException);
    }

    /// <summary>
    /// Same lookup rule as GetUMDialPlan: the first ordinal case-insensitive name match, or null.
    /// </summary>
    public UMMailboxPolicy GetUMMailboxPolicy(string policyName)
    {
        ReadOnlyCollection<UMMailboxPolicy> umMailboxPolicies = GetUMMailboxPolicies(true);
        if (umMailboxPolicies == null)
        {
            return null;
        }

        foreach (UMMailboxPolicy candidate in umMailboxPolicies)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(candidate.Name, policyName))
            {
                return candidate;
            }
        }
        return null;
    }

    public ReadOnlyCollection<MailboxPolicy> GetAddressBookPolicies(bool suppressException)
    {
        return addressBookPoliciesHolder.GetCollection(suppressException);
    }

    public ReadOnlyCollection<MailboxPolicy> GetManagedFolderPolicies(bool suppressException)
    {
        return managedFolderPoliciesHolder.GetCollection(suppressException);
    }

    public ReadOnlyCollection<MobileDevicesMailboxPolicy> GetMobileDevicesPolicies(bool suppressException)
    {
        return mobileDevicesPoliciesHolder.GetCollection(suppressException);
    }

    public ReadOnlyCollection<MailboxPolicy> GetOwaPolicies(bool suppressException)
    {
        return owaPoliciesHolder.GetCollection(suppressException);
    }

    public ReadOnlyCollection<RetentionPolicy> GetRetentionPolicies(bool suppressException)
    {
        return retentionPoliciesHolder.GetCollection(suppressException);
    }

    public ReadOnlyCollection<MailboxPolicy> GetRoleAssignmentPolicies(bool suppressException)
    {
        return roleAssignmentPoliciesHolder.GetCollection(suppressException);
    }

    public ReadOnlyCollection<SharingPolicy> GetSharingPolicies(bool suppressException)
    {
        return sharingPoliciesHolder.GetCollection(suppressException);
    }

    /// <summary>
    /// Returns false both when no object has that DN and when the object found is not a T; result
    /// is null in either case.
    /// </summary>
    public bool TryGetObject<T>(DN objectDN, out T result) where T : ExchangeConfigurationObject
    {
        ExchangeConfigurationObject obj;
        if (!TryGetObject(objectDN, out obj))
        {
            result = null;
            return false;
        }

        result = obj as T;
        return result != null;
    }

    /// <summary>
    /// Exact lookup in the map built at construction, so an object that was not loaded then is not
    /// found.
    /// </summary>
    public bool TryGetObject(DN objectDN, out ExchangeConfigurationObject result)
    {
        return dn2ObjectMap.TryGetValue(objectDN, out result);
    }

    /// <summary>
    /// Same as the DN lookup, but keyed by the object's GUID.
    /// </summary>
    public bool TryGetObject(Guid objectGuid, out ExchangeConfigurationObject result)
    {
        return guid2ObjectMap.TryGetValue(objectGuid, out result);
    }

    public bool TryGetObject<T>(AdmObjectReference objectReference, out T result) where T : ExchangeConfigurationObject
    {
        ExchangeConfigurationObject obj;
        if (!TryGetObject(objectReference, out obj))
        {
            result = null;
            return false;
        }

        result = obj as T;
        return result != null;
    }

    /// <summary>
    /// Uses the first identifier the reference carries, in the order GUID, DN, search-result DN
    /// path, then name, with no fallback. For example, a reference whose GUID is set but absent
    /// from the map returns false even if its DN would match. A non-empty ObjectGuid that is not a
    /// valid GUID string makes the Guid constructor throw FormatException.
    /// </summary>
    public bool TryGetObject(AdmObjectReference objectReference, out ExchangeConfigurationObject result)
    {
        if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
        {
            return TryGetObject(new Guid(objectReference.ObjectGuid), out result);
        }
        else if (!string.IsNullOrEmpty(objectReference.ObjectDN))
        {
            return TryGetObject(new DN(objectReference.ObjectDN), out result);
        }
        else if (objectReference.SearchResult != null && objectReference.SearchResult.AdsPath.PathType == AdsPathType.DN)
        {
            return TryGetObject(new DN(objectReference.SearchResult.AdsPath.DN), out result);
        }
        else if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
        {
            // Name lookup applies only to Exchange configuration references. The reference type
            // picks one collection, and the first member whose Name equals the id, ignoring case,
            // is returned.
            AdmExchangeConfigurationObjectReference exchangeObjectReference = objectReference as AdmExchangeConfigurationObjectReference;
            if (exchangeObjectReference != null)
            {
                // ICollection can hold any of the differently typed read-only collections; the
                // foreach below casts each element back to ExchangeConfigurationObject.
                System.Collections.ICollection candidates = null;

                // A reference type without a case here leaves candidates null, so the method
                // returns false; UM dial plans, for instance, are not searched by name on this
                // path.
                switch (exchangeObjectReference.ObjectReferenceType)
                {
                    case ExchangeConfigurationObjectReferenceType.ManagedFolderMailboxPolicy:
                        candidates = GetManagedFolderPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.OwaMailboxPolicy:
                        candidates = GetOwaPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.SharingPolicy:
                        candidates = GetSharingPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.ActiveSyncMailboxPolicy:
                        candidates = GetMobileDevicesPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.UMMailboxPolicy:
                        candidates = GetUMMailboxPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.RoleAssignmentPolicy:
                        candidates = GetRoleAssignmentPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.AddressBookPolicy:
                        candidates = GetAddressBookPolicies(true);
                        break;

                    case ExchangeConfigurationObjectReferenceType.RetentionPolicy:
                        candidates = GetRetentionPolicies(true);
                        break;
                }

                if (candidates != null)
                {
                    foreach (ExchangeConfigurationObject candidate in candidates)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(objectReference.UnknownObjectId, candidate.Name))
                        {
                            result = candidate;
                            return true;
                        }
                    }
                }
            }
        }

        result = null;
        return false;
    }

    /// <summary>
    /// An override that reads more builder state must still set isUnavailable, because the
    /// query-based holders created right after this call depend on it.
    /// </summary>
    protected virtual void PreInit(ExchangeOrganizationBuilder builder) =>
        isUnavailable = builder.IsUnavailable;

    private void InitQueriesDictionaries()
    {
        // The DN map comes from one visitor walk over the organization and its loaded collections;
        // the GUID map comes from a second, separate walk.
        var dn2ObjectVisitor = new CreateDN2ObjectMapVisitor();
        dn2ObjectVisitor.VisitOrganization(this);
        dn2ObjectMap = dn2ObjectVisitor.Result;

        var guid2ObjectVisitor = new CreateGuid2ObjectMapVisitor();
        guid2ObjectVisitor.VisitOrganization(this);
        guid2ObjectMap = guid2ObjectVisitor.Result;
    }

    /// <summary>
    /// Holds one loaded collection and, when its query failed, the exception to replay to callers
    /// that do not suppress it.
    /// </summary>
    private class CollectionHolder<T, TBuilder>
        where T : ExchangeConfigurationObject
        where TBuilder : ExchangeConfigurationObjectBuilder
    {
        private readonly Exception exception;

        private ReadOnlyCollection<T> collection;

        public CollectionHolder(GetConfigurationObjectOperation<TBuilder> operation, ExchangeOrganization organization)
        {
            // An unavailable organization gets an empty collection without running the query and
            // without a stored exception, so even non-suppressing callers receive an empty list.
            if (organization.isUnavailable)
            {
                InitFromBuilders(Array.Empty<TBuilder>(), organization);
                return;
            }
            try
            {
                operation.Execute();
            }
            catch (Exception exception)
            {
                this.exception = exception;
                collection = new ReadOnlyCollection<T>(Array.Empty<T>());
                return;
            }

            InitFromBuilders(operation.ResultObjects, organization);
        }

        public CollectionHolder(IList<TBuilder> builders, ExchangeOrganization organization)
        {
            InitFromBuilders(builders, organization);
        }

        /// <summary>
        /// The same stored exception instance is thrown on each non-suppressed call; after
        /// construction the collection itself is never null.
        /// </summary>
        public ReadOnlyCollection<T> GetCollection(bool suppressException)
        {
            if (exception != null && !suppressException)
            {
                throw exception;
            }
            return collection;
        }

        /// <summary>
        /// Each builder builds its object with the organization as parent, and the result keeps the
        /// builder list's order. The cast to T raises InvalidCastException if a builder produces
        /// another type.
        /// </summary>
        private void InitFromBuilders(IList<TBuilder> builders, ExchangeOrganization organization)
        {
            List<T> result = new List<T>(builders.Count);
            foreach (TBuilder builder in builders)
            {
                result.Add((T)builder.BuildObject(organization));
            }
            collection = result.AsReadOnly();
        }
    }
}
