using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
    /// <summary>
    /// The searcher builder for the <see cref="MyTeamScopeDto"/> search scope.
    /// </summary>
    [ServiceRegistration]
    public class MyTeamScopeDirectorySearcherBuilder : MyObjectsScopeDirectorySearcherBuilder<MyTeamScopeDto>
    {
        /// <summary>
        /// Collaborators are passed straight to the base builder; this type adds only the team
        /// criteria on top of the roots the base resolves.
        /// </summary>
        public MyTeamScopeDirectorySearcherBuilder(MyTeamScopeDto scope, ICreateDirectorySearcherContext context, ITopLevelDirectoryObjectProvider topObjectProvider, IAuthenticatedUserInfoProvider authUserInfoProvider) : base(scope, context, topObjectProvider, authUserInfoProvider)
        {
        }

        /// <inheritdoc />
        protected override IDirectorySearcher BuildSearcherCore()
        {
            // Roots are not narrowed to the current user, so peers and reports under any root can
            // match the criteria.
            var searchRoot = GetSearchRoots(allDomainsAreAllowed: true);
            var providers = new List<IDirectorySearcher>(searchRoot.Count);
            foreach (var dirRoot in searchRoot)
            {
                // Each root gets its own subtree searcher; the aggregate runs the one criteria
                // across all of them.
                providers.Add(dirRoot.FindChildObject(true));
            }

            var result = CreateAggregatedSearcher(providers, false);
            // Criteria are set on the aggregate after it is built, so every child searcher shares
            // the same filter.
            result.Criteria = BuildCriteria();

            return result;
        }

        /// <summary>
        /// A manager's team is their direct reports; anyone else's team is their own manager plus
        /// the users who share that manager.
        /// </summary>
        private Criteria BuildCriteria()
        {
            var currentUser = AuthUserInfoProvider.GetAuthUser();
            var currentUserDN = currentUser.GetObjectDN();

            // One lookup across every related domain decides which of the two filters is used.
            bool hasSubordinates = DetermineHasSubordinates(currentUserDN);
            if (hasSubordinates)
            {
                // if manager selected and has manager=currentUser attr value - HasSubordinates = true, then show all objects with manager=currentUser (exec DR, peers)
                return ApplyAppSpecificCriteria(Criteria.Create("manager", currentUserDN), null);
            }
            else
            {
                // Read from the authenticated user object, so a manager that is set but not loaded
                // there counts as none.
                var managerDN = currentUser.GetPropertyValue<DNDirectoryObjectKey>("manager");
                if (managerDN != null)
                {
                    var dn = managerDN.GetDN().ToString();
                    // Read as written: the distinguishedName must equal the manager's DN, and then
                    // also either carry manager equal to that DN or differ from the current user's
                    // DN.
                    var criteriaItem = new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            SimpleCriteriaItem.CreateEqual("distinguishedName", dn),
                            new CompoundCriteriaItem
                            {
                                LogicalOperator = LogicalOperator.Or,
                                Items =
                                {
                                    SimpleCriteriaItem.CreateEqual("manager", dn),
                                    SimpleCriteriaItem.CreateNotEqual("distinguishedName", currentUserDN)
                                }
                            }
                        }
                    };

                    // App-specific criteria are applied to both non-void branches, but not to the
                    // void result.
                    return ApplyAppSpecificCriteria(new Criteria(criteriaItem), null);
                }
                else
                {
                    // the user has no manager attr value - void criteria
                    return Criteria.CreateVoid();
                }
            }
        }

        /// <summary>
        /// Determines if the specified <paramref name="objectDN"/> has subordinates basing of the objects' manager attribute.
        /// </summary>
        /// <param name="objectDN">The distinguished name of the object to check.</param>
        /// <returns>A <see cref="bool"/> value indicating if the object has a subordinate.</returns>
        private bool DetermineHasSubordinates(string objectDN)
        {
            // Built once and shared by every per-domain searcher in the loop.
            var criteria = Criteria.Create("manager", objectDN);

            // Current domain - whether NC is same as in current user DN or not. Every criteria-based search must search through current domain, plus all trusted domains.
            var domains = GetCurrentUserRelatedDomains(false);
            foreach (var domain in domains)
            {
                // we can't use searcher context to get an object, because it may use an allowed rules to validate result - we need real object
                var contextKey = new DNDirectoryObjectKey(domain.DefaultNamingContext);
                // GetObjectFast is used because the search root must be the real naming context
                // object, not one filtered by allowed-object rules.
                var contextObject = Context.DirectoryObjectProvider.GetObjectFast(contextKey);
                var searcher = contextObject.FindChildObject(true);
                searcher.Criteria = criteria;
                // Only existence matters, so at most one entry is fetched per domain.
                searcher.SizeLimit = 1;

                var res = searcher.ExecuteAsSearchResults();
                if (res.Length > 0)
                {
                    // Stops at the first domain with a match; the rest are never queried.
                    return true;
                }
            }

            // Also returned when no related domains are found.
            return false;
        }
    }
}
