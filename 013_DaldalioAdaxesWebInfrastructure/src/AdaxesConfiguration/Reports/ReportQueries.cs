/*
 * Answers queries about reports and report overviews stored under two well-known directory
 * containers. Lookups by id run a subtree search under the matching container on adm-ObjectID and
 * bind the first hit by DN. The tree methods combine optional access and enabled filters with AND,
 * search the container subtree, hang each found item under group nodes created from the containers
 * between it and the root, then sort groups and items by name at every level. Found entries become
 * DTOs either straight from a few searched attributes or, when extra info options are asked for,
 * by binding each object and asking it for its info.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Directory.Criteria;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Reports;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Models;
    using Daldalio.Adaxes.Models.WebApp;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.Directory.Search;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Daldalio.Adaxes.Web.Infrastructure.Common;
    using Daldalio.Adaxes.Web.Infrastructure.Utils;

    /// <summary>
    /// Provides queries for reports.
    /// Wraps <see cref="IAdmTop"/>.
    /// </summary>
    [ServiceRegistration(typeof(IReportQueries))]
    [ServiceRegistration(typeof(IReportOverviewQueries))]
    public class ReportQueries : BaseAdmTopAdapter<IAdmTop>, IReportQueries, IReportOverviewQueries
    {
        /// <summary>
        /// Builds a ReportInfoDto from a search result; FindReports uses it only when no extra info
        /// options are requested.
        /// </summary>
        private readonly IReportConvert reportConvert;

        /// <summary>
        /// Wraps <paramref name="adaptee"/>.
        /// </summary>
        /// <param name="adaptee">The adaptee instance.</param>
        /// <param name="context"><see cref="AdmTopAdapterContext"/>.</param>
        /// <param name="reportConvert">The <see cref="IReportConvert"/>.</param>
        public ReportQueries(IAdmTop adaptee, AdmTopAdapterContext context, IReportConvert reportConvert)
            : base(adaptee, context)
        {
            if (reportConvert == null)
            {
                throw new ArgumentNullException("reportConvert");
            }

            this.reportConvert = reportConvert;
        }

        /// <inheritdoc/>
        public IDirectoryChangesTracker GetReportsChangesTracker()
        {
            // Wraps the adaptee's report change tracker together with the context logger.
            return new DirectoryChangesTracker(
                this.GetAdapteeAs<IAdmReportsTrackChangesOps>().GetReportChangesTracker(),
                Context.Logger);
        }

        /// <inheritdoc/>
        public IDictionary<Guid, ReportInfoDto> GetReports(
            ICollection<Guid> reportIds,
            FetchReportInfoOptions fetchInfoOptions)
        {
            if (reportIds == null)
            {
                throw new ArgumentNullException("reportIds");
            }

            // Capacity is the requested count, but the result can hold fewer entries when ids are
            // not found or the converter skips an entry.
            Dictionary<Guid, ReportInfoDto> result = new Dictionary<Guid, ReportInfoDto>(reportIds.Count);

            // An empty id set returns the empty dictionary without running a directory search.
            if (reportIds.Count == 0)
            {
                return result;
            }

            // One criterion matching any of the given ids among adm-Report objects.
            Criteria criteria = Criteria.Create("adm-ObjectID", reportIds, "adm-Report");

            foreach (BuildInfoItem<ReportInfoDto> item in FindReports(criteria, fetchInfoOptions))
            {
                // A repeated id keeps the first item found, so Dictionary.Add never throws on
                // duplicates.
                if (!result.ContainsKey(item.InfoItem.Id))
                {
                    result.Add(item.InfoItem.Id, item.InfoItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets reports structured in a tree of <see cref="ReportItemsGroup{ReportInfoDto}"/> objects.
        /// </summary>
        /// <param name="skipDenied">
        /// Specifies whether to skip reports to which the current user has no Read access.
        /// </param>
        /// <param name="skipDisabled">Indicates whether to skip disabled objects or not.</param>
        /// <param name="fetchInfoOptions">Options for fetching <see cref="ReportInfoDto"/> attributes.</param>
        /// <returns>A tree of <see cref="ReportItemsGroup{T}"/>.</returns>
        public ReportItemsGroup<ReportInfoDto> GetReportsTree(
            bool skipDenied,
            bool skipDisabled,
            FetchReportInfoOptions fetchInfoOptions)
        {
            // Root group has a null name; it is returned empty whenever nothing can match.
            ReportItemsGroup<ReportInfoDto> result = new ReportItemsGroup<ReportInfoDto>(null);

            // Each filter added below must hold together with the others, since they are joined
            // with AND.
            CompoundCriteriaItem criteriaItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
            };

            if (skipDenied)
            {
                HashSet<Guid> allowedIds = As<IAllowedReportOps>().GetAllowedReportIds();
                // With no allowed ids the user can read nothing, so the search is skipped
                // entirely.
                if (allowedIds.Count == 0)
                {
                    return result;
                }

                //// NOTE: Reports cannot be nested, so we do not have to check them through IsDescendantOf
                criteriaItem.Add(SimpleCriteriaItem.CombineWithOr("adm-ObjectID", allowedIds));
            }

            if (skipDisabled)
            {
                // Excludes only reports whose adm-Enabled is false.
                criteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("adm-Enabled", false));
            }

            List<BuildInfoItem<ReportInfoDto>> allItems = FindReports(
                new Criteria(criteriaItem, "adm-Report"),
                fetchInfoOptions);

            if (allItems.Count == 0)
            {
                return result;
            }

            // The reports container DN becomes the root key in BuildTree, so reports placed
            // directly in it land in result.Items.
            string rootDn = Context.DirectoryObjectProvider
                .GetWellKnownObjectDN(WellKnownDirectoryObject.Reports);
            BuildTree(result, rootDn, allItems);

            // Sorting runs only after the whole tree is built, because BuildTree appends in search
            // order.
            SortReports(result);

            return result;
        }

        /// <inheritdoc/>
        public IReport GetReport(Guid reportId)
        {
            IDirectoryObject reportsRoot = Context.DirectoryObjectProvider
                .GetWellKnownObjectFast(WellKnownDirectoryObject.Reports);

            // Throws DirectoryObjectNotFoundException from FindSingleObjectById when no report
            // under the reports container has this id.
            return FindSingleObjectById(reportId, "adm-Report", reportsRoot)
                .As<IReport>();
        }

        /// <summary>
        /// Gets report overviews structured in a tree of <see cref="ReportItemsGroup{ReportOverviewInfo}"/>
        /// objects.
        /// </summary>
        /// <param name="skipDenied">
        /// Specifies whether to skip report overviews to which the current user has no Read access.
        /// </param>
        /// <param name="skipDisabled">Indicates whether to skip disabled objects or not.</param>
        /// <param name="fetchInfoOptions">Options for fetching <see cref="ReportOverviewInfo"/> attributes.</param>
        /// <returns>A tree of <see cref="ReportItemsGroup{T}"/>.</returns>
        public ReportItemsGroup<ReportOverviewInfo> GetOverviewsTree(
            bool skipDenied,
            bool skipDisabled,
            FetchReportOverviewInfoOptions fetchInfoOptions)
        {
            ReportItemsGroup<ReportOverviewInfo> result = new ReportItemsGroup<ReportOverviewInfo>(null);

            CompoundCriteriaItem criteriaItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And
            };

            if (skipDenied)
            {
                HashSet<Guid> allowedIds = As<IAllowedReportOps>().GetAllowedOverviewIds();
                if (allowedIds.Count == 0)
                {
                    // No allowed overviews means nothing is readable, so an empty tree is returned
                    // without searching.
                    return result;
                }

                //// NOTE: Report overviews cannot be nested, so we do not have to check them through IsDescendantOf
                criteriaItem.Add(SimpleCriteriaItem.CombineWithOr("adm-ObjectID", allowedIds));
            }

            if (skipDisabled)
            {
                criteriaItem.Add(SimpleCriteriaItem.CreateNotEqual("adm-Enabled", false));
            }

            // Unlike FindReports, FindOverviews takes the bare criteria item and adds the
            // adm-ReportOverview object class itself.
            List<BuildInfoItem<ReportOverviewInfo>> allItems = FindOverviews(criteriaItem, fetchInfoOptions);
            if (allItems.Count == 0)
            {
                return result;
            }

            string rootDn = Context.DirectoryObjectProvider
                .GetWellKnownObjectDN(WellKnownDirectoryObject.ReportOverviews);
            BuildTree(result, rootDn, allItems);

            SortOverviews(result);

            return result;
        }

        /// <inheritdoc/>
        public IReportOverview GetOverview(Guid overviewId)
        {
            IDirectoryObject overviewsRoot = Context.DirectoryObjectProvider
                .GetWellKnownObjectFast(WellKnownDirectoryObject.ReportOverviews);

            return FindSingleObjectById(overviewId, "adm-ReportOverview", overviewsRoot)
                .As<IReportOverview>();
        }

        /// <summary>
        /// Subtree search under the reports container; each hit becomes a DTO paired with its DN
        /// for later tree placement.
        /// </summary>
        private List<BuildInfoItem<ReportInfoDto>> FindReports(
            Criteria criteria,
            FetchReportInfoOptions fetchInfoOptions)
        {
            IDirectorySearcher searcher = Context.DirectoryObjectProvider
                .GetWellKnownObjectFast(WellKnownDirectoryObject.Reports)
                .FindChildObject(true);

            searcher.Criteria = criteria;

            ////fetch more 1.1 or specific attributes during search
            string[] searchProperties;
            // With no options the DTO is built from these four searched attributes; otherwise the
            // LDAP "1.1" selector asks for no attributes, because each object is then loaded on
            // its own.
            if (fetchInfoOptions == FetchReportInfoOptions.None)
            {
                searchProperties = new[] { "adm-ObjectID", "adm-Enabled", "objectGuid", "adm-ReportConfigurationId" };
            }
            else
            {
                searchProperties = new[] { "1.1" };
            }

            AdmSearchResult[] allFound = searcher.ExecuteAsSearchResults(searchProperties);

            List<BuildInfoItem<ReportInfoDto>> result = new List<BuildInfoItem<ReportInfoDto>>(allFound.Length);
            foreach (AdmSearchResult foundReportEntry in allFound)
            {
                ReportInfoDto dto;
                if (fetchInfoOptions == FetchReportInfoOptions.None)
                {
                    dto = this.reportConvert.CreateReportInfo(foundReportEntry);
                    // Entries the converter cannot turn into a DTO are dropped rather than added
                    // as null.
                    if (dto == null)
                    {
                        continue;
                    }
                }
                else
                {
                    // With extra options each hit is bound by DN and builds its own info, which
                    // costs one object load per result.
                    DNDirectoryObjectKey dnKey = new DNDirectoryObjectKey(foundReportEntry.AdsPath.DN);

                    dto = Context.DirectoryObjectProvider.GetObject<IReport>(dnKey)
                        .GetReportInfo(fetchInfoOptions);
                }

                BuildInfoItem<ReportInfoDto> item = new BuildInfoItem<ReportInfoDto>(
                    dto,
                    foundReportEntry.AdsPath.DN);
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Same flow as FindReports for overviews, except that with no options the DTO needs only
        /// adm-ObjectID and the entry name.
        /// </summary>
        private List<BuildInfoItem<ReportOverviewInfo>> FindOverviews(
            CriteriaItem criteriaItem,
            FetchReportOverviewInfoOptions fetchInfoOptions)
        {
            IDirectorySearcher searcher = Context.DirectoryObjectProvider
                .GetWellKnownObjectFast(WellKnownDirectoryObject.ReportOverviews)
                .FindChildObject(true);

            searcher.Criteria = new Criteria(criteriaItem, "adm-ReportOverview");

            ////fetch more 1.1 or specific attributes during search
            string[] searchProperties;
            if (fetchInfoOptions != FetchReportOverviewInfoOptions.None)
            {
                searchProperties = new[] { "1.1" };
            }
            else
            {
                searchProperties = new[] { "adm-ObjectID" };
            }

            AdmSearchResult[] allFound = searcher.ExecuteAsSearchResults(searchProperties);

            List<BuildInfoItem<ReportOverviewInfo>> result
                = new List<BuildInfoItem<ReportOverviewInfo>>(allFound.Length);

            foreach (AdmSearchResult foundOverviewEntry in allFound)
            {
                ReportOverviewInfo dto;
                if (fetchInfoOptions == FetchReportOverviewInfoOptions.None)
                {
                    // Entries returned without adm-ObjectID are skipped.
                    if (!foundOverviewEntry.Properties.Contains("adm-ObjectID"))
                    {
                        continue;
                    }

                    byte[] idBytes = (byte[])foundOverviewEntry.Properties["adm-ObjectID"].Value;
                    // The attribute's raw bytes are read directly as a Guid; a value that is not
                    // 16 bytes long makes the Guid constructor throw.
                    Guid id = new Guid(idBytes);
                    string name = foundOverviewEntry.Name;
                    dto = new ReportOverviewInfo(id, name);
                }
                else
                {
                    DNDirectoryObjectKey dnKey = new DNDirectoryObjectKey(foundOverviewEntry.AdsPath.DN);
                    dto = Context.DirectoryObjectProvider.GetObject<IReportOverview>(dnKey)
                        .GetOverviewInfo(fetchInfoOptions);
                }

                BuildInfoItem<ReportOverviewInfo> item = new BuildInfoItem<ReportOverviewInfo>(
                    dto,
                    foundOverviewEntry.AdsPath.DN);
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Searches the container's subtree for objects of the given class with this adm-ObjectID
        /// and binds the first hit by DN; any further hits are ignored.
        /// </summary>
        private IDirectoryObject FindSingleObjectById(
            Guid objectId,
            string objectType,
            IDirectoryObject container)
        {
            Criteria criteria = new Criteria(
                SimpleCriteriaItem.CreateEqual("adm-ObjectID", objectId),
                objectType);

            IDirectorySearcher searcher = container.FindChildObject(true);
            searcher.Criteria = criteria;

            // Requests no attributes, since only the DN of the hit is needed for binding.
            AdmSearchResult[] allFound = searcher.ExecuteAsSearchResults(new[] { "1.1" }); //// minimal attribute load

            if (allFound.Length == 0)
            {
                throw new DirectoryObjectNotFoundException();
            }

            DNDirectoryObjectKey objKey = new DNDirectoryObjectKey(allFound[0].AdsPath.DN);
            return Context.DirectoryObjectProvider.GetObject(objKey);
        }

        /// <summary>
        /// Places items into nested groups that mirror their containers below rootGroupDN. Example:
        /// with root "CN=Reports,X" and item "CN=R1,CN=Sub,CN=Top,CN=Reports,X", the parent
        /// "CN=Sub,…" is missing, so group "Sub" is made; the walk up then makes "Top" with Sub as
        /// its child, reaches the root and adds Top to it, and R1 goes into Sub. A later item under
        /// "CN=Top,…" reuses Top.
        /// </summary>
        private static void BuildTree<T>(ReportItemsGroup<T> rootGroup, string rootGroupDN, List<BuildInfoItem<T>> items)
            where T : class
        {
            Dictionary<DN, ReportItemsGroup<T>> dnToGroup = new Dictionary<DN, ReportItemsGroup<T>>();
            // Seeding the root stops the upward walk there, so every chain of new groups ends
            // attached to the root or to an existing group.
            dnToGroup.Add(new DN(rootGroupDN), rootGroup);

            foreach (BuildInfoItem<T> item in items)
            {
                DN itemDN = new DN(item.ItemDN);
                DN itemParentDN = itemDN.Parent;

                ReportItemsGroup<T> itemParentGroup;
                if (!dnToGroup.TryGetValue(itemParentDN, out itemParentGroup))
                {
                    // A group is created only for the first item found in that container and named
                    // by the leaf value of the container's DN.
                    itemParentGroup = new ReportItemsGroup<T>(itemParentDN.Leaf.Value);
                    dnToGroup.Add(itemParentDN, itemParentGroup);

                    //// add any group "above" the item parent group
                    ReportItemsGroup<T> child = itemParentGroup;
                    DN groupDN = itemParentDN.Parent;

                    ReportItemsGroup<T> parentGroup; //// the first in the hierarchy we've found in dnToGroup
                    // Climbs toward the root, creating each missing ancestor and nesting the
                    // previous group inside it, until an already known group is reached.
                    while (!dnToGroup.TryGetValue(groupDN, out parentGroup))
                    {
                        parentGroup = new ReportItemsGroup<T>(groupDN.Leaf.Value);
                        dnToGroup.Add(groupDN, parentGroup);

                        parentGroup.Groups.Add(child);
                        child = parentGroup;

                        groupDN = groupDN.Parent;
                    }

                    // Attaches the top of the newly created chain to the first existing ancestor;
                    // this runs once per new chain, so no group is added twice.
                    parentGroup.Groups.Add(child);
                }

                itemParentGroup.Items.Add(item.InfoItem);
            }
        }

        /// <summary>
        /// Recursively sorts child groups and then items at each level, comparing names ordinal and
        /// ignoring case; List.Sort is not stable, so equal names can come out in any order.
        /// </summary>
        private static void SortReports(ReportItemsGroup<ReportInfoDto> reportGroup)
        {
            reportGroup.Groups.Sort(delegate(ReportItemsGroup<ReportInfoDto> group1, ReportItemsGroup<ReportInfoDto> group2)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(group1.Name, group2.Name);
            });

            foreach (ReportItemsGroup<ReportInfoDto> group in reportGroup.Groups)
            {
                SortReports(group);
            }

            reportGroup.Items.Sort(delegate(ReportInfoDto item1, ReportInfoDto item2)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(item1.Name, item2.Name);
            });
        }

        /// <summary>
        /// Same recursive case-insensitive ordinal sort as SortReports, applied to overview groups
        /// and items.
        /// </summary>
        private static void SortOverviews(ReportItemsGroup<ReportOverviewInfo> overviewGroup)
        {
            overviewGroup.Groups.Sort(delegate(ReportItemsGroup<ReportOverviewInfo> group1, ReportItemsGroup<ReportOverviewInfo> group2)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(group1.Name, group2.Name);
            });

            foreach (ReportItemsGroup<ReportOverviewInfo> group in overviewGroup.Groups)
            {
                SortOverviews(group);
            }

            overviewGroup.Items.Sort(delegate(ReportOverviewInfo item1, ReportOverviewInfo item2)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(item1.Name, item2.Name);
            });
        }

        /// <summary>
        /// Pairs a DTO with its directory DN while the tree is built; GetReports keeps only the
        /// DTO.
        /// </summary>
        private class BuildInfoItem<T> where T : class
        {
            private readonly T infoItem;
            private readonly string itemDN;

            public BuildInfoItem(T infoItem, string itemDN)
            {
                this.infoItem = infoItem;
                this.itemDN = itemDN;
            }

            public T InfoItem
            {
                get { return this.infoItem; }
            }

            public string ItemDN
            {
                get { return this.itemDN; }
            }
        }
    }
}
