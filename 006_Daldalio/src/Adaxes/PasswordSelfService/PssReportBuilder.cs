/*
 * Builds the three password self-service reports: enrollment, password reset attempts and blocked
 * users. CreateReportBuilder picks a builder by report type, and callers then call BuildReport,
 * which stamps GenerateDate in UTC when it finishes. The enrollment builder searches every user,
 * processes them in batches of 500, joins each batch to its extending objects, and works out
 * enrollment and the effective policy from the loaded policies. The other two builders start from
 * extending objects that match a criteria, page through them 500 at a time, and look up the
 * matching directory users by objectGuid. A subclass then turns each pair into report records. The
 * abort callback is polled inside these loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.PasswordSelfService
{
    abstract class PssReportBuilder
    {
        /// <summary>
        /// May be null, in which case Aborted is always false and a report always runs to
        /// completion.
        /// </summary>
        private readonly IsAbortedCallback isAbortedCallback;

        public abstract ADM_PSSREPORTTYPE_ENUM ReportType { get; }

        public abstract AdmPasswordSelfServiceReport BuildReport();

        protected PssReportBuilder(IsAbortedCallback isAbortedCallback)
        {
            this.isAbortedCallback = isAbortedCallback;
        }

        /// <summary>
        /// Polled once per enumerated item, so an abort takes effect at the next search result
        /// rather than immediately.
        /// </summary>
        protected bool Aborted
        {
            get
            {
                return isAbortedCallback != null && isAbortedCallback();
            }
        }

        /// <summary>
        /// Any report type other than the three handled here throws ArgumentOutOfRangeException
        /// instead of returning null.
        /// </summary>
        public static PssReportBuilder CreateReportBuilder(ADM_PSSREPORTTYPE_ENUM reportType, IsAbortedCallback isAbortedCallback)
        {
            switch (reportType)
            {
                case ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT:
                    return new EnrollmentPssReportBuilder(isAbortedCallback);
                case ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_RESETPWD:
                    return new PasswordResetPssReportBuilder(isAbortedCallback);
                case ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_BLOCKEDUSERS:
                    return new BlockedUsersPssReportBuilder(isAbortedCallback);
                default:
                    throw new System.ArgumentOutOfRangeException("reportType");
            }
        }

        /// <summary>
        /// Returns null when the search result has no onPremisesObjectGuid value. The value is
        /// copied into each user info as OnPremiseObjectId.
        /// </summary>
        private static Guid? GetOnPremiseObjectId(AdmSearchResult searchResult)
        {
            return searchResult.GetGuidValue("onPremisesObjectGuid");
        }

        /// <summary>
        /// Starts from all users, not from extending objects, so a user with no extending object
        /// still gets a record, shown as not enrolled. The three fields are filled by BuildReport
        /// and read by the batch helpers, so those helpers depend on BuildReport having run first.
        /// </summary>
        private class EnrollmentPssReportBuilder : PssReportBuilder
        {
            private PasswordSelfServicePolicyCollection policies;
            private HashSet<string> directoryPropertiesToFetch;
            private HashSet<string> extendingObjectPropertiesToFetch;

            public EnrollmentPssReportBuilder(IsAbortedCallback isAbortedCallback)
                : base(isAbortedCallback)
            {
            }

            public override ADM_PSSREPORTTYPE_ENUM ReportType
            {
                get { return ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT; }
            }

            public override AdmPasswordSelfServiceReport BuildReport()
            {
                // Policies must be loaded before BuildPropertiesToFetch, because each policy adds
                // the attributes its enrollment verifications need.
                policies = PasswordSelfServicePolicyCollection.Create();

                BuildPropertiesToFetch();

                var report = new AdmPasswordSelfServiceReport(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT);
                var allUsersSearcher = CreateAllUsersSearcher();

                // Users are grouped into batches of 500. For example, 1,234 kept users are
                // processed as 500 and 500 inside the loop, then 234 after it.
                List<AdmSearchResult> results = new List<AdmSearchResult>();
                foreach (AdmSearchResult result in allUsersSearcher)
                {
                    // An abort returns null and discards every record already added, unlike the
                    // extending-object builders, which return what they have so far.
                    if (Aborted)
                        return null;

                    // Skip managed accounts.
                    if (!UnmanagedAccountsCache.Instance.IsAccountUnmanaged(result))
                    {
                        results.Add(result);
                        if (results.Count >= 500)
                        {
                            AddObjectsToReport(results, report);
                            // The batch list is cleared after each call, because
                            // AddEffectivePolicyInfo removes entries from it while it works.
                            results.Clear();
                        }
                    }
                }

                // Process the remaining users.
                if (results.Count > 0)
                {
                    AddObjectsToReport(results, report);
                    results.Clear();
                }

                // Set only after all batches are done, so the date reflects completion of the
                // whole search.
                report.GenerateDate = System.DateTime.UtcNow;
                return report;
            }

            private void BuildPropertiesToFetch()
            {
                // Both sets ignore case, so an attribute a policy requests under different casing
                // is not fetched twice.
                directoryPropertiesToFetch = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                directoryPropertiesToFetch.UnionWith(new[] { "objectGuid", "objectSid",
                    "objectClass", "userAccountControl", "accountExpires", "onPremisesObjectGuid" });

                extendingObjectPropertiesToFetch = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                extendingObjectPropertiesToFetch.UnionWith(new[] {
                    "adm-ExtendingObjectGuid",
                    "adm-PasswordSelfServiceEnrollmentPolicyDN",
                    "adm-PasswordSelfServiceEnrollmentInfo",
                    "adm-EnrollmentInvitationLastSendError",
                    "adm-EnrollmentInvitationLastSendTime"
                });

                foreach (var policy in policies)
                {
                    // Each policy adds whatever GetNotEnrolledVerifications later reads, both from
                    // the user's directory result and from its extending object.
                    policy.AddPropertiesRequiredForGetNotEnrolledVerifications(directoryPropertiesToFetch, extendingObjectPropertiesToFetch);
                }
            }

            private DirectorySearcher CreateAllUsersSearcher()
            {
                // Searches everywhere for objects of type user without caching results, loading
                // only the collected directory properties.
                return DirectorySearcherBuilder.Everywhere()
                    .DoNotCacheResults()
                    .AddPropertiesToLoad(directoryPropertiesToFetch.ToArray())
                    .Criteria(new Criteria().AddType("user"))
                    .Build();
            }

            /// <summary>
            /// The order matters. Builders are created first, stored enrollment info then marks
            /// users enrolled, and the effective policy step can still mark the remaining users
            /// enrolled. Records are emitted only for users that reached the builders map.
            /// </summary>
            private void AddObjectsToReport(List<AdmSearchResult> searchResults, AdmPasswordSelfServiceReport report)
            {
                var buildersMap = CreateRecordBuildersMap(searchResults);
                // The map is empty when no result in the batch has an objectGuid and a DN path.
                // Nothing is added to the report then.
                if (buildersMap.Count == 0)
                    return;

                AddExtendingObjectsInfo(buildersMap);
                AddEffectivePolicyInfo(buildersMap, searchResults);

                // Create the records.
                foreach (var kvp in buildersMap)
                {
                    AdmPasswordSelfServiceReportRecord record = kvp.Value.BuildRecord();
                    report.Records.Add(record);
                }
            }

            /// <summary>
            /// Keyed by objectGuid. Results without a guid or without a DN-type path are dropped,
            /// and when a guid repeats the first result wins.
            /// </summary>
            private static IDictionary<System.Guid, EnrollmentReportRecordBuilder> CreateRecordBuildersMap(List<AdmSearchResult> searchResults)
            {
                var result = new Dictionary<System.Guid, EnrollmentReportRecordBuilder>(searchResults.Count);
                foreach (AdmSearchResult searchResult in searchResults)
                {
                    System.Guid? objectGuid = GetGuidValue(searchResult, "objectGuid");
                    if (objectGuid != null && !result.ContainsKey(objectGuid.Value) &&
                        searchResult.AdsPath.PathType == AdsPathType.DN)
                    {
                        var builder = new EnrollmentReportRecordBuilder(searchResult)
                        {
                            UserInfo = CreateUserInfo(searchResult, objectGuid.Value)
                        };
                        result.Add(objectGuid.Value, builder);
                    }
                }
                return result;
            }

            private static PssReportUserInfo CreateUserInfo(AdmSearchResult searchResult, System.Guid objectGuid)
            {
                // The record shows the object name plus the canonical name of its parent
                // container, derived from the DN.
                string name = ObjectNameHelper.GetObjectName(searchResult.AdsPath, ObjectNameFormattingOptions.None);
                DN dn = new DN(searchResult.AdsPath.DN);
                string parentDn = DisplayNameBuilder.GetCanonicalName(dn.Parent, ServiceContext.Instance);
                // A missing userAccountControl leaves the flags at 0, so the account counts as
                // enabled.
                ADS_USER_FLAG_ENUM userFlags = 0;
                if (searchResult.Properties.Contains("userAccountControl"))
                {
                    userFlags = (ADS_USER_FLAG_ENUM)searchResult.Properties["userAccountControl"].Value;
                }

                // Only the ADS_UF_ACCOUNTDISABLE bit is checked. For example, 514 (512 plus 2) is
                // disabled and 512 is enabled.
                bool accountIsEnabled = ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == 0);

                // A missing accountExpires counts as not expired.
                bool accountExpired = false;
                if (searchResult.Properties.Contains("accountExpires"))
                {
                    accountExpired = AdsiHelper.IsAccountExpired((long)searchResult.Properties["accountExpires"].Value);
                }

                Guid? onPremiseObjectId = GetOnPremiseObjectId(searchResult);

                // The enrolled flag starts false here. The later steps set it once enrollment is
                // confirmed.
                return new PssReportUserInfo(objectGuid, name, parentDn, accountIsEnabled, false, accountExpired)
                {
                    OnPremiseObjectId = onPremiseObjectId
                };
            }

            private void AddExtendingObjectsInfo(IDictionary<System.Guid, EnrollmentReportRecordBuilder> buildersMap)
            {
                // Indexes policies by DN so extending objects can resolve their stored enrollment
                // policy DN. A repeated DN keeps the last policy.
                var policiesByDn = new Dictionary<DN, PasswordSelfServicePolicy>(policies.Count);
                foreach (var policy in policies)
                {
                    policiesByDn[policy.PolicyDN] = policy;
                }

                // Requests extending objects only for the guids in the current batch, with the
                // extending-object attribute list built earlier.
                foreach (AdmSearchResult extendingObjResult in ExtendingObjectFetcher.Instance.FetchExtendingObjects(
                    buildersMap.Keys, extendingObjectPropertiesToFetch.ToArray()))
                {
                    Guid? objectGuid = GetGuidValue(extendingObjResult, "adm-ExtendingObjectGuid");
                    EnrollmentReportRecordBuilder builder;
                    // Extending objects with no guid, or one not in the batch, are ignored.
                    if (objectGuid != null && buildersMap.TryGetValue(objectGuid.Value, out builder))
                    {
                        // Stored even when the user turns out not to be enrolled, because
                        // AddEffectivePolicyInfo passes it to the effective policy's verification
                        // check.
                        builder.ExtendingSearchResult = extendingObjResult;

                        // Get the last invitation attempt info.
                        builder.SendInvitationInfo = GetSendInvitationInfo(extendingObjResult);

                        // Get the enrollment time and policy.
                        DateTime? whenEnrolled = GetEnrollmentTime(extendingObjResult);
                        PasswordSelfServicePolicy policy = GetEnrollmentPolicy(extendingObjResult, policiesByDn);

                        // A user counts as enrolled here only if all three hold: the enrollment
                        // info parses with a time, the stored policy DN matches a loaded policy,
                        // and that policy reports no unmet verifications.
                        if (whenEnrolled != null && policy != null && policy.GetNotEnrolledVerifications(builder.SearchResult, extendingObjResult) == PssVerificationTypes.None)
                        {
                            builder.UserInfo.Enrolled = true;
                            // Converted to UTC, matching the UTC event dates used by the other
                            // report types.
                            builder.EventDate = whenEnrolled.Value.ToUniversalTime();
                            builder.EnrollmentPolicyInfo = CreatePolicyInfo(policy);
                        }
                    }
                }
            }

            private static PssReportSendEnrollmentInvitationInfo GetSendInvitationInfo(AdmSearchResult extendingObjResult)
            {
                // A recorded send error takes precedence over a send time. When neither attribute
                // is present the record carries null invitation info.
                if (extendingObjResult.Properties.Contains("adm-EnrollmentInvitationLastSendError"))
                {
                    return new PssReportSendEnrollmentInvitationInfo(
                        (string)extendingObjResult.Properties["adm-EnrollmentInvitationLastSendError"].Value);
                }
                else if (extendingObjResult.Properties.Contains("adm-EnrollmentInvitationLastSendTime"))
                {
                    return new PssReportSendEnrollmentInvitationInfo(
                        (System.DateTime)extendingObjResult.Properties["adm-EnrollmentInvitationLastSendTime"].Value);
                }

                return null;
            }

            /// <summary>
            /// Returns null when the attribute is absent or names a policy that is not among the
            /// loaded policies, so the user is not treated as enrolled.
            /// </summary>
            private static PasswordSelfServicePolicy GetEnrollmentPolicy(AdmSearchResult extendingObjResult, Dictionary<DN, PasswordSelfServicePolicy> policiesMap)
            {
                if (!extendingObjResult.Properties.Contains("adm-PasswordSelfServiceEnrollmentPolicyDN"))
                {
                    return null;
                }

                DN dn = new DN((string)extendingObjResult.Properties["adm-PasswordSelfServiceEnrollmentPolicyDN"].Value);
                PasswordSelfServicePolicy policy;
                if (!policiesMap.TryGetValue(dn, out policy))
                {
                    return null;
                }

                return policy;
            }

            private static DateTime? GetEnrollmentTime(AdmSearchResult extendingObjResult)
            {
                if (extendingObjResult.Properties.Contains("adm-PasswordSelfServiceEnrollmentInfo"))
                {
                    string serializedInfo = (string)extendingObjResult.Properties["adm-PasswordSelfServiceEnrollmentInfo"].Value;
                    try
                    {
                        // Any exception from parsing the XML yields null, the same as a user with
                        // no enrollment info.
                        EnrollmentInfo info = EnrollmentInfo.CreateFromXml(serializedInfo);
                        return info.WhenEnrolled;
                    }
                    catch (System.Exception)
                    {
                        // Invalid enrollment info is treated as missing.
                        return null;
                    }
                }

                return null;
            }

            /// <summary>
            /// Select the users that fall into the effective policy.
            /// </summary>
            private void AddEffectivePolicyInfo(IDictionary<System.Guid, EnrollmentReportRecordBuilder> buildersMap, List<AdmSearchResult> searchResults)
            {
                // Policies are tried in collection order, and disabled ones are skipped. Each user
                // matched by a policy is removed from searchResults, so a user is assigned only
                // the first enabled policy whose activity scope contains them.
                foreach (var policy in policies)
                {
                    if (!policy.Enabled)
                        continue;

                    // Stops early once every user in the batch has been assigned a policy.
                    if (searchResults.Count == 0)
                        return;

                    var resultsInScope = policy.ActivityScope.IntersectSearchResults(searchResults);
                    var guidsInScope = GetObjectGuidsFromSearchResults(resultsInScope);
                    // Walks backwards so that RemoveAt does not shift the indices still to be
                    // visited.
                    for (int res = searchResults.Count - 1; res >= 0; res--)
                    {
                        Guid? guid = GetGuidValue(searchResults[res], "objectGuid");
                        if (guid != null && guidsInScope.Contains(guid.Value))
                        {
                            searchResults.RemoveAt(res);

                            EnrollmentReportRecordBuilder builder;
                            // A user in scope but missing from the map still gets removed from the
                            // list, so no later policy claims them, but no record is updated.
                            if (buildersMap.TryGetValue(guid.Value, out builder))
                            {
                                builder.EffectivePolicyInfo = CreatePolicyInfo(policy);

                                // A user without confirmed stored enrollment can still count as
                                // enrolled when they meet all of the effective policy's
                                // verifications. In that case EventDate stays null, because no
                                // enrollment time applies.
                                if (!builder.UserInfo.Enrolled &&
                                    policy.GetNotEnrolledVerifications(builder.SearchResult, builder.ExtendingSearchResult) == PssVerificationTypes.None)
                                {
                                    // The user passes all enrollment verifications of the effective policy.
                                    builder.UserInfo.Enrolled = true;
                                    builder.EnrollmentPolicyInfo = CreatePolicyInfo(policy);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Results without an objectGuid contribute nothing, so they can never match a scope.
            /// </summary>
            private static HashSet<Guid> GetObjectGuidsFromSearchResults(ICollection<AdmSearchResult> searchResults)
            {
                var guids = new HashSet<Guid>();
                foreach (AdmSearchResult searchResult in searchResults)
                {
                    Guid? guid = GetGuidValue(searchResult, "objectGuid");
                    if (guid != null)
                    {
                        guids.Add(guid.Value);
                    }
                }

                return guids;
            }

            /// <summary>
            /// Returns null when the attribute is absent. Otherwise the raw byte array is converted
            /// to a Guid.
            /// </summary>
            private static Guid? GetGuidValue(AdmSearchResult searchResult, string attributeName)
            {
                if (!searchResult.Properties.Contains(attributeName))
                {
                    return null;
                }

                return new Guid((byte[])searchResult.Properties[attributeName].Value);
            }

            private static PssReportPolicyInfo CreatePolicyInfo(PasswordSelfServicePolicy policy)
            {
                // The policy guid is converted to a string through AdsPath, and that string is the
                // policy identifier in the report.
                var guid = new AdsPath(policy.PolicyGuid);
                string name = policy.Name;
                return new PssReportPolicyInfo(guid.ToString(), name);
            }

            /// <summary>
            /// Holds the pieces of one record while the batch steps fill them in one by one.
            /// EnrollmentPolicyInfo and EventDate are write-only to outside code and are read only
            /// by BuildRecord in a subclass.
            /// </summary>
            private abstract class ReportRecordBuilder
            {
                private readonly AdmSearchResult searchResult;
                private AdmSearchResult extendingSearchResult;
                private PssReportUserInfo userInfo;
                private PssReportPolicyInfo enrollmentPolicyInfo;
                private DateTime? eventDate;

                protected ReportRecordBuilder(AdmSearchResult searchResult)
                {
                    this.searchResult = searchResult;
                }

                public AdmSearchResult SearchResult
                {
                    get { return searchResult; }
                }

                public AdmSearchResult ExtendingSearchResult
                {
                    get { return extendingSearchResult; }
                    set { extendingSearchResult = value; }
                }

                public PssReportUserInfo UserInfo
                {
                    get { return userInfo; }
                    set { userInfo = value; }
                }

                public PssReportPolicyInfo EnrollmentPolicyInfo
                {
                    protected get { return enrollmentPolicyInfo; }
                    set { enrollmentPolicyInfo = value; }
                }

                public DateTime? EventDate
                {
                    protected get { return eventDate; }
                    set { eventDate = value; }
                }

                public abstract AdmPasswordSelfServiceReportRecord BuildRecord();
            }

            /// <summary>
            /// Any part that no step set, such as the enrollment policy or the event date of a user
            /// who is not enrolled, goes into the record as null.
            /// </summary>
            private class EnrollmentReportRecordBuilder : ReportRecordBuilder
            {
                private PssReportSendEnrollmentInvitationInfo sendInvitationInfo;
                private PssReportPolicyInfo effectivePolicyInfo;

                public EnrollmentReportRecordBuilder(AdmSearchResult searchResult)
                    : base(searchResult)
                {}

                public override AdmPasswordSelfServiceReportRecord BuildRecord()
                {
                    return new AdmPasswordSelfServiceEnrollmentReportRecord(EventDate, UserInfo,
                        EnrollmentPolicyInfo, SendInvitationInfo, effectivePolicyInfo);
                }

                public PssReportSendEnrollmentInvitationInfo SendInvitationInfo
                {
                    private get { return sendInvitationInfo; }
                    set { sendInvitationInfo = value; }
                }

                public PssReportPolicyInfo EffectivePolicyInfo
                {
                    get { return effectivePolicyInfo; }
                    set { effectivePolicyInfo = value; }
                }
            }
        }

        /// <summary>
        /// Template for reports driven by extending objects. Subclasses supply the criteria, the
        /// extra attributes, and how one user's pair of results becomes records, while the base
        /// class handles paging, the directory lookup, abort checks and per-user error logging.
        /// </summary>
        private abstract class ExtendingObjectPssReportBuilder : PssReportBuilder
        {
            /// <summary>
            /// Upper bound on extending objects collected per page, and so on the number of guids
            /// in one directory search.
            /// </summary>
            private const int pageSize = 500;

            protected ExtendingObjectPssReportBuilder(IsAbortedCallback isAbortedCallback)
                : base(isAbortedCallback)
            { }

            protected abstract Criteria GetFetchExtendingObjectCriteria();

            protected abstract string[] GetFetchExtendingObjectProperties();

            protected abstract void AddPssReportRecords(AdmSearchResult directoryObjResult, AdmSearchResult extendingObjResult, AdmPasswordSelfServiceReport report);

            public override AdmPasswordSelfServiceReport BuildReport()
            {
                var report = new AdmPasswordSelfServiceReport(ReportType);

                Criteria criteria = GetFetchExtendingObjectCriteria();
                // These two attributes are always requested. FetchNextPage keys on the first, and
                // CreateUserInfo derives the enrolled flag from the second.
                List<string> properties = new List<string>(){
                    "adm-ExtendingObjectGuid",
                    "adm-PasswordSelfServiceEnrollmentPolicyDN"};
                properties.AddRange(GetFetchExtendingObjectProperties());
                IEnumerable<AdmSearchResult> extendingObjectsEnumeration =
                    ExtendingObjectFetcher.Instance.FetchExtendingObjects(criteria, properties, false);

                // A single enumerator is shared across all pages, so each FetchNextPage continues
                // where the previous one stopped. The using block disposes it however paging ends.
                using (IEnumerator<AdmSearchResult> extendingObjectEnumerator = extendingObjectsEnumeration.GetEnumerator())
                {
                    // Paging stops when FetchNextPage returns false, either on an empty page or on
                    // abort. In both cases the report built so far is still returned.
                    while (FetchNextPage(extendingObjectEnumerator, report)) { }
                }

                report.GenerateDate = System.DateTime.UtcNow;
                return report;
            }

            /// <summary>
            /// Returns null when the user has no objectGuid or no DN-type path, and the subclasses
            /// then add no record for that user. Unlike the enrollment report, enrolled here only
            /// means the extending object has an enrollment policy DN.
            /// </summary>
            protected static PssReportUserInfo CreateUserInfo(AdmSearchResult directoryObjResult, AdmSearchResult extendingObjResult)
            {
                if (!directoryObjResult.Properties.Contains("objectGuid"))
                {
                    return null;
                }

                if (directoryObjResult.AdsPath.PathType != AdsPathType.DN)
                {
                    return null;
                }

                System.Guid objectGuid = new Guid((byte[])directoryObjResult.Properties["objectGuid"].Value);
                string name = ObjectNameHelper.GetObjectName(directoryObjResult.AdsPath, ObjectNameFormattingOptions.None);
                DN dn = new DN(directoryObjResult.AdsPath.DN);
                string parentDn = DisplayNameBuilder.GetCanonicalName(dn.Parent, ServiceContext.Instance);
                ADS_USER_FLAG_ENUM userFlags = 0;
                if (directoryObjResult.Properties.Contains("userAccountControl"))
                {
                    userFlags = (ADS_USER_FLAG_ENUM)directoryObjResult.Properties["userAccountControl"].Value;
                }

                bool accountIsEnabled = ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == 0);

                bool accountExpired = false;
                if (directoryObjResult.Properties.Contains("accountExpires"))
                {
                    accountExpired = AdsiHelper.IsAccountExpired((long)directoryObjResult.Properties["accountExpires"].Value);
                }

                bool isEnrolled = extendingObjResult.Properties.Contains("adm-PasswordSelfServiceEnrollmentPolicyDN");

                Guid? onPremiseObjectId = GetOnPremiseObjectId(directoryObjResult);

                return new PssReportUserInfo(objectGuid, name, parentDn, accountIsEnabled, isEnrolled, accountExpired)
                {
                    OnPremiseObjectId = onPremiseObjectId
                };
            }

            private bool FetchNextPage(IEnumerator<AdmSearchResult> extendingObjectEnumerator, AdmPasswordSelfServiceReport report)
            {
                // Keys are raw guid bytes, and ByteArrayComparer is what lets a separately read
                // objectGuid array from a directory result find its entry during the lookup below.
                Dictionary<byte[], AdmSearchResult> batch = new Dictionary<byte[], AdmSearchResult>(ByteArrayComparer.Default);
                for (int i = 0; i < pageSize; i++)
                {
                    if (!extendingObjectEnumerator.MoveNext())
                    {
                        break;
                    }

                    // Returns false on abort, which ends paging. Records from earlier pages stay
                    // in the report.
                    if (Aborted)
                        return false;

                    AdmSearchResult extendingObjResult = extendingObjectEnumerator.Current;
                    // Null results and results without adm-ExtendingObjectGuid are skipped but
                    // still count toward the 500. If a guid repeats, the later extending object
                    // replaces the earlier one.
                    if (extendingObjResult == null || extendingObjResult.Properties.Contains("adm-ExtendingObjectGuid"))
                    {
                        if (extendingObjResult != null)
                        {
                            byte[] dirObjGuid = (byte[])extendingObjResult.Properties["adm-ExtendingObjectGuid"].Value;
                            batch[dirObjGuid] = extendingObjResult;
                        }
                    }
                }

                // An empty batch, including the one after the enumerator runs out, ends paging. A
                // short but non-empty final page is still processed and returns true.
                if (batch.Count == 0)
                {
                    return false;
                }

                // One directory search per page finds the users whose objectGuid is among the
                // batch keys.
                foreach (AdmSearchResult directoryObjResult in CreateSearcher(batch.Keys))
                {
                    if (Aborted)
                        return false;

                    // Skip managed accounts.
                    if (UnmanagedAccountsCache.Instance.IsAccountUnmanaged(directoryObjResult))
                        continue;

                    // Users with no objectGuid cannot be matched to an extending object and are
                    // skipped.
                    if (!directoryObjResult.Properties.Contains("objectGuid"))
                    {
                        continue;
                    }

                    byte[] objectGuid = (byte[])directoryObjResult.Properties["objectGuid"].Value;
                    AdmSearchResult extendingObjResult;
                    if (batch.TryGetValue(objectGuid, out extendingObjResult))
                    {
                        // A failure for one user, such as an unparsable attempt log, is logged as
                        // event 1407 with the user's name and message. The remaining users and
                        // pages are still processed.
                        try
                        {
                            AddPssReportRecords(directoryObjResult, extendingObjResult, report);
                        }
                        catch (System.Exception ex)
                        {
                            string name = ObjectNameHelper.GetObjectName(directoryObjResult.AdsPath,
                                ObjectNameFormattingOptions.None);
                            Logger.Log(1407, new object[] { name, ex.Message },
                                new LogMessageOptions { Exception = ex }, sender: null);
                        }
                    }
                }

                return true;
            }

            private static DirectorySearcher CreateSearcher(ICollection<byte[]> objectGuids)
            {
                // Loads the attributes that CreateUserInfo reads.
                string[] propertiesToFetch = new[]
                {
                    "objectGuid",
                    "objectSid",
                    "userAccountControl",
                    "accountExpires",
                    "onPremisesObjectGuid"
                };

                return DirectorySearcherBuilder.Everywhere()
                    .DoNotCacheResults()
                    .AddPropertiesToLoad(propertiesToFetch)
                    .Criteria(Criteria.Create("objectGuid", objectGuids, "*"))
                    .Build();
            }
        }

        /// <summary>
        /// Adds one record per logged password reset attempt for each user whose extending object
        /// has an attempt log.
        /// </summary>
        private class PasswordResetPssReportBuilder : ExtendingObjectPssReportBuilder
        {
            public PasswordResetPssReportBuilder(IsAbortedCallback isAbortedCallback)
                : base(isAbortedCallback)
            { }

            public override ADM_PSSREPORTTYPE_ENUM ReportType
            {
                get { return ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_RESETPWD; }
            }

            protected override Criteria GetFetchExtendingObjectCriteria()
            {
                Criteria criteria = new Criteria();
                // Matches extending objects whose adm-PasswordSelfServiceAttemptLog is not empty.
                criteria.AddType("*", new SimpleCriteriaItem
                {
                    Property = "adm-PasswordSelfServiceAttemptLog",
                    Operator = "empty",
                    Values = { false },
                });

                return criteria;
            }

            protected override string[] GetFetchExtendingObjectProperties()
            {
                return new string[]{
                    "adm-PasswordSelfServiceAttemptLog",
                    };
            }

            protected override void AddPssReportRecords(AdmSearchResult directoryObjResult, AdmSearchResult extendingObjResult,
                AdmPasswordSelfServiceReport report)
            {
                PssReportUserInfo userInfo = CreateUserInfo(directoryObjResult, extendingObjResult);
                if (userInfo == null)
                    return;

                // Users whose extending object lacks the attempt log get no records, even though
                // the criteria already requires it.
                if (!extendingObjResult.Properties.Contains("adm-PasswordSelfServiceAttemptLog"))
                    return;
                
                string serializedAttempts =
                    (string)extendingObjResult.Properties["adm-PasswordSelfServiceAttemptLog"].Value;
                // A parsing exception propagates to FetchNextPage, which logs it and skips this
                // user's records.
                var attempts = SelfPasswordResetAttemptCollection.CreateFromXml(serializedAttempts);
                foreach (SelfPasswordResetAttempt attempt in attempts)
                {
                    // Each attempt becomes its own record with its date in UTC, so one user can
                    // appear many times in this report.
                    var record = new AdmPasswordSelfServiceResetPwdReportRecord(attempt.EventDate.ToUniversalTime(),
                        userInfo, attempt.PolicyInfo, attempt.HostInfo, attempt.Successful);
                    report.Records.Add(record);
                }
            }
        }

        /// <summary>
        /// Adds exactly one record for each user whose extending object shows the account as still
        /// blocked.
        /// </summary>
        private class BlockedUsersPssReportBuilder : ExtendingObjectPssReportBuilder
        {
            public BlockedUsersPssReportBuilder(IsAbortedCallback isAbortedCallback)
                : base(isAbortedCallback)
            { }

            public override ADM_PSSREPORTTYPE_ENUM ReportType
            {
                get { return ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_BLOCKEDUSERS; }
            }

            protected override Criteria GetFetchExtendingObjectCriteria()
            {
                // The current time is taken once, so every user in the report is compared against
                // the same moment.
                IADsLargeInteger now = AdsiConvert.ToAdsLargeInteger(System.DateTime.Now);
                Criteria criteria = new Criteria();
                // Matches when adm-PasswordSelfServiceUnblockTimestamp equals long.MaxValue or is
                // later than now. Users whose unblock time has already passed are excluded.
                criteria.AddType("*", new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or,
                    Items = { 
                        new SimpleCriteriaItem
                        {
                            Property = "adm-PasswordSelfServiceUnblockTimestamp",
                            Operator = "eq",
                            Values = { long.MaxValue },
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "adm-PasswordSelfServiceUnblockTimestamp",
                            Operator = "gt",
                            Values = { now },
                        },
                    },
                });

                return criteria;
            }

            protected override string[] GetFetchExtendingObjectProperties()
            {
                return new string[]{
                    "adm-PasswordSelfServiceBlockAttemptInfo",
                    };
            }

            /// <summary>
            /// Block attempt details are optional. If they are absent or fail to parse, the record
            /// is still added, with null date, policy and host.
            /// </summary>
            protected override void AddPssReportRecords(AdmSearchResult directoryObjResult, AdmSearchResult extendingObjResult, AdmPasswordSelfServiceReport report)
            {
                PssReportUserInfo userInfo = CreateUserInfo(directoryObjResult, extendingObjResult);
                if (userInfo == null)
                    return;

                DateTime? attemptDate = null;
                PssReportPolicyInfo policyInfo = null;
                PssReportHostInfo hostInfo = null;
                if (extendingObjResult.Properties.Contains("adm-PasswordSelfServiceBlockAttemptInfo"))
                {
                    try
                    {
                        string serializedAttempt =
                            (string)extendingObjResult.Properties["adm-PasswordSelfServiceBlockAttemptInfo"].Value;
                        var lastAttempt = SelfPasswordResetAttempt.CreateFromXml(serializedAttempt);
                        attemptDate = lastAttempt.EventDate.ToUniversalTime();
                        policyInfo = lastAttempt.PolicyInfo;
                        hostInfo = lastAttempt.HostInfo;
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // Exactly one record per blocked user, whether or not attempt details were found.
                var record = new AdmPasswordSelfServiceHostReportRecord(attemptDate, userInfo, policyInfo, hostInfo);
                report.Records.Add(record);
            }
        }
    }
}
