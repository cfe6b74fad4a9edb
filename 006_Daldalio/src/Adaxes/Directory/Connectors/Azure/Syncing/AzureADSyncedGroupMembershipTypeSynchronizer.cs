using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// Synchronizes membership type <see cref="ADM_GROUPMEMBERSHIPTYPE_ENUM" /> from
/// on-premises AD groups to their corresponding Azure AD-synced groups.
/// </summary>
internal class AzureADSyncedGroupMembershipTypeSynchronizer
{
    private readonly AzureADManagedDomain azureDomain;
    private readonly IExtendingObjectFetcher extendingObjectFetcher;

    public AzureADSyncedGroupMembershipTypeSynchronizer(AzureADManagedDomain azureDomain)
        : this(azureDomain, ExtendingObjectFetcher.Instance)
    { }

    public AzureADSyncedGroupMembershipTypeSynchronizer(
        AzureADManagedDomain azureDomain,
        IExtendingObjectFetcher extendingObjectFetcher)
    {
        this.azureDomain = azureDomain;
        this.extendingObjectFetcher = extendingObjectFetcher;
    }

    /// <summary>
    /// Attempt to synchronize <see cref="ADM_GROUPMEMBERSHIPTYPE_ENUM" /> from the specified
    /// on-premises AD group to its corresponding Azure AD-synced group.
    /// </summary>
    /// <remarks>
    /// Specified on-premises AD group must be synced with an Azure AD managed domain.
    /// </remarks>
    public static void TrySynchronizeFrom(IAdmObject admObject)
    {
        // Only on-premises AD groups carry the settings copied to their synced cloud counterparts.
        if (admObject.DirectoryType != DirectoryType.OnPremise)
            return;

        IAdmObject azureObject = admObject.GetAzureADSyncedObject(false);
        if (azureObject == null)
            return;

        if (ManagedDomainServices.GetManagedDomainFor(azureObject) is not AzureADManagedDomain azureDomain)
            return;

        AzureADSyncedGroupMembershipTypeSynchronizer instance = new(azureDomain);
        string azureId = AdsiHelper.GetAttributeValue<string>(azureObject, "adm-AzureId", null, false);
        // Without the cloud object id there is nothing to search for in the cloud directory.
        if (string.IsNullOrEmpty(azureId))
            return;

        instance.Synchronize([ azureId ], CancellationToken.None);
    }

    public void Synchronize(
        IEnumerable<string> azureIds,
        CancellationToken cancellationToken)
    {
        SimpleCriteriaItem azureIdsCriteria = SimpleCriteriaItem.CombineWithOr("adm-AzureId", azureIds);
        // No usable ids gives no criteria values; stop here rather than search with an empty
        // filter.
        if (azureIdsCriteria.Values.Count == 0)
            return;

        Criteria.Criteria criteria = new(azureIdsCriteria, "group");
        SynchronizeCore(criteria, cancellationToken);
    }

    /// <summary>
    /// Synchronize membership type from on-premises AD groups to corresponding Azure AD-synced groups.
    /// </summary>
    /// <remarks>
    /// Only on-premises groups from the specified domain are taken into account.
    /// </remarks>
    public void SynchronizeAll(
        string onPremiseDomain,
        CancellationToken cancellationToken)
    {
        Criteria.Criteria criteria = Criteria.Criteria.Create(
            "onPremisesDomainName",
            onPremiseDomain,
            "group");

        SynchronizeCore(criteria, cancellationToken);
    }

    /// <summary>
    /// Synchronize membership type from on-premises AD groups to corresponding Azure AD-synced groups.
    /// </summary>
    /// <remarks>
    /// On-premises groups from any managed AD domain are taken into account.
    /// </remarks>
    public void SynchronizeAll(CancellationToken cancellationToken)
    {
        // A null criteria becomes just the onPremisesSyncEnabled filter once SynchronizeCore adds
        // it.
        SynchronizeCore(criteria: null, cancellationToken);
    }

    private void SynchronizeCore(Criteria.Criteria criteria, CancellationToken cancellationToken)
    {
        // Only groups synced from on-premises are considered; cloud-only groups never have
        // settings changed here.
        criteria = criteria.And(
            Criteria.Criteria.Create("onPremisesSyncEnabled", true, "group"),
            false);

        DirectorySearcher directorySearcher = DirectorySearcherBuilder.Default(azureDomain)
          .Criteria(criteria)
          .PropertiesToLoad(
              "objectGuid",
              "onPremisesObjectGuid",
              "onPremisesDomainName",
              "onPremisesLastSyncDateTime")
          .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(azureDomain))
          .Build();

        List<SyncedGroupInfo> syncedGroups = [];

        // Case-insensitive so a domain name reported in different case still matches a managed
        // domain.
        HashSet<string> managedDomains = new(Directory.Configuration.ManagedDomainServices.AllManagedDomains.Select(domain => domain.Name), StringComparer.OrdinalIgnoreCase);

        // Populate list with ObjectGUIDs of Azure AD-synced groups and corresponding
        // ObjectGUIDs of on-premises AD groups.
        foreach (AdmSearchResult result in directorySearcher) {
            cancellationToken.ThrowIfCancellationRequested();

            Guid? objectGuid = result.GetObjectGuid();
            if (!objectGuid.HasValue)
                continue;

            string onPremisesDomain = result.GetValue<string>("onPremisesDomainName");
            Guid? onPremisesObjectGuid;
            DateTime? lastSyncTime;
            // Groups from an unmanaged or unnamed domain keep no on-premises GUID, so their cloud
            // settings get cleared later.
            if (!string.IsNullOrEmpty(onPremisesDomain) &&
                managedDomains.Contains(onPremisesDomain))
            {
                onPremisesObjectGuid = result.GetGuidValue("onPremisesObjectGuid");
                lastSyncTime = result.GetValue<DateTime?>("onPremisesLastSyncDateTime");
            }
            else
            {
                onPremisesObjectGuid = default;
                lastSyncTime = default;
            }

            var pair = new SyncedGroupInfo(
                objectGuid.Value,
                onPremisesObjectGuid,
                onPremisesDomain,
                lastSyncTime);
            syncedGroups.Add(pair);
        }

        // All matches are collected first, then handled 1000 at a time to bound each lookup; 2500
        // groups give batches of 1000, 1000 and 500.
        const int batchSize = 1000;

        for (int index = 0; index < syncedGroups.Count; index += batchSize) {
            cancellationToken.ThrowIfCancellationRequested();

            int size = Math.Min(batchSize, syncedGroups.Count - index);
            SynchronizeCore(index, size, syncedGroups);
        }
    }

    private void SynchronizeCore(int index, int size, List<SyncedGroupInfo> syncedGroups)
    {
        // Sized for the whole list although a batch holds at most size entries.
        Dictionary<Guid, SyncedGroupInfo> pairByAzureGuid = new(
            syncedGroups.Count);
        List<Guid> onPremiseGuids = new(syncedGroups.Count);

        for (int i = 0; i < size; i++) {
            SyncedGroupInfo syncedGroup = syncedGroups[index + i];

            // A repeated cloud GUID is processed once; the first entry wins.
            if (pairByAzureGuid.TryAdd(syncedGroup.ObjectGuid, syncedGroup)) {
                if (syncedGroup.OnPremiseObjectGuid != null)
                    onPremiseGuids.Add(syncedGroup.OnPremiseObjectGuid.Value);
            }
        }

        IDictionary<Guid, MembershipInfo> azureMembershipTypes = FetchMembershipInfos(pairByAzureGuid.Keys);
        IDictionary<Guid, MembershipInfo> onPremMembershipTypes = FetchMembershipInfos(onPremiseGuids);

        // Neither side has any settings, so there is nothing to set or clear.
        if (azureMembershipTypes.Count == 0 && onPremMembershipTypes.Count == 0)
            return;

        foreach (KeyValuePair<Guid, SyncedGroupInfo> pair in pairByAzureGuid) {
            MembershipInfo? azureMembershipType = null;
            if (azureMembershipTypes.TryGetValue(pair.Key, out MembershipInfo azure))
                azureMembershipType = azure;

            MembershipInfo? onPremMembershipType = null;
            if (pair.Value.OnPremiseObjectGuid != null) {
                if (onPremMembershipTypes.TryGetValue(pair.Value.OnPremiseObjectGuid.Value, out MembershipInfo onPrem))
                    onPremMembershipType = onPrem;
            }

            // No on-premises settings: any stale settings on the cloud group are removed.
            if (onPremMembershipType == null) {
                // We don't have an on-premises AD group corresponding to this Azure AD-synced group... unexpected.
                // Remove the adm-GroupMembershipType-related attributes from the Azure AD-synced group if they
                // were previously set for some strange reason...
                if (azureMembershipType != null)
                    SetMembershipInfo(pair.Key, default);
            }
            else {
                // Adjusted first so that a pending sync does not make the two sides look different
                // and trigger a write.
                MembershipInfo adjustedMembershipInfo = onPremMembershipType.Value.ToAzure(pair.Value);
                if (azureMembershipType != null && azureMembershipType.Value.Equals(adjustedMembershipInfo))
                    continue;   // Nothing to do. On-premises and Azure AD-synced groups have the same membership type.

                // Update the membership type for the Azure AD-synced group.
                SetMembershipInfo(pair.Key, adjustedMembershipInfo);
            }
        }

    }

    private IDictionary<Guid, MembershipInfo> FetchMembershipInfos(
        ICollection<Guid> objectIds)
    {
        var membershipInfos = new Dictionary<Guid, MembershipInfo>(objectIds.Count);

        foreach (var searchResult in extendingObjectFetcher.FetchExtendingObjects(
            objectIds,
            [
                "adm-ExtendingObjectGuid",
                "adm-GroupMembershipType",
                "adm-GroupMembershipRulesXml",
                "adm-GroupMembershipUpdateScheduleXml",
                "adm-GroupMembershipLastUpdateDate",
                "adm-GroupMembershipLastUpdateDuration",
            ]))
        {
            Guid? objectGuid = searchResult.GetGuidValue("adm-ExtendingObjectGuid");
            if (!objectGuid.HasValue)
                continue;

            // If several extending objects point at one GUID, only the first result is used.
            if (membershipInfos.ContainsKey(objectGuid.Value))
                continue;

            MembershipInfo membershipType = new(searchResult);
            membershipInfos.Add(objectGuid.Value, membershipType);
        }

        return membershipInfos;
    }

    private void SetMembershipInfo(Guid objectId, MembershipInfo? value)
    {
        // Creation is allowed only when there is something to save; clearing never creates an
        // extending object.
        Func<CreateExtendingObjectParams> createParams = null;
        if (value != null) {
            createParams = () => new CreateExtendingObjectParams
            {
                DirectoryType = DirectoryType.AzureAD,
            };
        }

        IAdmObject extendingObject = extendingObjectFetcher.BindToExtendingObject(
            objectId,
            "group",
            null,
            createParams);

        // A null binding here can only come from clearing, since saving passes a create callback.
        if (value == null) {
            if (extendingObject == null)
                return;   // Nothing to do.

            extendingObject.Put("adm-GroupMembershipType", null);
            extendingObject.Put("adm-GroupMembershipRulesXml", null);
            extendingObject.Put("adm-GroupMembershipUpdateScheduleXml", null);
            extendingObject.Put("adm-GroupMembershipLastUpdateDate", null);
            extendingObject.Put("adm-GroupMembershipLastUpdateDuration", null);
        }
        else
            value.Value.SaveTo(extendingObject);

        // SaveTo already commits, so on the save path this is a second commit.
        extendingObject.SetInfo();
    }

    /// <summary>
    /// GUIDs, domain and last sync time of one cloud group and its on-premises source.
    /// </summary>
    private struct SyncedGroupInfo
    {
        public Guid ObjectGuid { get; }
        public Guid? OnPremiseObjectGuid { get; }
        public string OnPremiseDomain { get; }

        public DateTime? LastSyncTime { get; }

        public SyncedGroupInfo(
            Guid objectGuid,
            Guid? onPremiseObjectGuid,
            string onPremiseDomain,
            DateTime? lastSyncTime)
        {
            ObjectGuid = objectGuid;
            OnPremiseObjectGuid = onPremiseObjectGuid;
            OnPremiseDomain = onPremiseDomain;
            LastSyncTime = lastSyncTime;
        }
    }

    /// <summary>
    /// The five stored membership settings of a group, compared field by field to decide whether to
    /// write.
    /// </summary>
    private readonly struct MembershipInfo
    {
        private readonly ADM_GROUPMEMBERSHIPTYPE_ENUM membershipType;
        private readonly string rules;
        private readonly string updateSchedule;
        private readonly long lastUpdateDate;
        private readonly long lastUpdateDuration;

        public MembershipInfo(AdmSearchResult searchResult)
        {
            // Absent values read as zero or null, so a group with no settings still produces an
            // instance.
            membershipType = (ADM_GROUPMEMBERSHIPTYPE_ENUM)
                searchResult.GetValue<int>("adm-GroupMembershipType");
            rules = searchResult.GetValue<string>("adm-GroupMembershipRulesXml");
            updateSchedule = searchResult.GetValue<string>("adm-GroupMembershipUpdateScheduleXml");
            lastUpdateDate = searchResult.GetValue<long>("adm-GroupMembershipLastUpdateDate");
            lastUpdateDuration = searchResult.GetValue<long>("adm-GroupMembershipLastUpdateDuration");
        }

        private MembershipInfo(
            ADM_GROUPMEMBERSHIPTYPE_ENUM membershipType,
            string rules,
            string updateSchedule,
            long lastUpdateDate,
            long lastUpdateDuration)
        {
            this.membershipType = membershipType;
            this.rules = rules;
            this.updateSchedule = updateSchedule;
            this.lastUpdateDate = lastUpdateDate;
            this.lastUpdateDuration = lastUpdateDuration;
        }

        /// <summary>
        /// Nullable annotations only; an obj that is not MembershipInfo returns false.
        /// </summary>
        public override bool Equals([NotNullWhen(true)] object obj)
        {
            return obj is MembershipInfo info
                && Equals(info);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(
                membershipType,
                rules,
                updateSchedule,
                lastUpdateDate,
                lastUpdateDuration);
        }

        public bool Equals(MembershipInfo other)
        {
            return membershipType == other.membershipType
                && rules == other.rules
                && updateSchedule == other.updateSchedule
                && lastUpdateDate == other.lastUpdateDate
                && lastUpdateDuration == other.lastUpdateDuration;
        }

        public void SaveTo(IAdmObject obj)
        {
            obj.Put("adm-GroupMembershipType", (int)membershipType);
            obj.Put("adm-GroupMembershipRulesXml", rules);
            obj.Put("adm-GroupMembershipUpdateScheduleXml", updateSchedule);
            obj.Put("adm-GroupMembershipLastUpdateDate", lastUpdateDate);
            obj.Put("adm-GroupMembershipLastUpdateDuration", lastUpdateDuration);

            obj.SetInfo();
        }

        public MembershipInfo ToAzure(SyncedGroupInfo pairValue)
        {
            // 0 and long.MaxValue mean no usable last update date, so no date adjustment is made.
            if (lastUpdateDate == 0 || lastUpdateDate == long.MaxValue) {
                // We're interested in date-related adjustments but don't have this information
                // for the on-premises AD group.
                return this;
            }

            // With no known sync time the date is zeroed, so the cloud copy records 0 instead of
            // the on-premises date.
            if (pairValue.LastSyncTime == null) {
                // 1. E.g., we're doing an initial sync of the Azure AD-synced group.
                // 2. Azure AD sync is broken (e.g., not in the correct state, either on the server 
                //    or on the Azure AD Connect server), and so can't tell the last sync time.
                long adjustedLastUpdateDate = 0;    // No possibility to compare...
                long adjustedLastUpdateDuration = lastUpdateDuration;
                return new MembershipInfo(
                    membershipType,
                    rules,
                    updateSchedule,
                    adjustedLastUpdateDate,
                    adjustedLastUpdateDuration);
            }

            // Convert the on-premises group's last update date to DateTime so that
            // it's comparable with the Azure AD-synced group's last sync time.
            DateTime onPremTime = AdsiConvert.ToDateTime(lastUpdateDate);

            // An on-premises update newer than the last sync has not reached the cloud yet, so the
            // cloud copy takes the sync time instead.
            if (pairValue.LastSyncTime.Value < onPremTime) {
                // We match the special case when the group membership type has been updated
                // on the on-premises AD but hasn't propagated to Azure AD yet (not synced yet).
                // In this case, we return membership info with a modified adm-GroupMembershipLastUpdateDate.

                // Assign adm-GroupMembershipLastUpdateDate so that it equals
                // the last sync time of the Azure AD group.
                long adjustedLastUpdateDate = AdsLargeInteger.ToInt64(
                    AdsiConvert.ToAdsLargeInteger(pairValue.LastSyncTime.Value));

                long adjustedLastUpdateDuration = lastUpdateDuration;

                return new MembershipInfo(
                    membershipType,
                    rules,
                    updateSchedule,
                    adjustedLastUpdateDate,
                    adjustedLastUpdateDuration);
            }

            // The on-premises update is already synced; copy it unchanged.
            return this;
        }
    }
}
