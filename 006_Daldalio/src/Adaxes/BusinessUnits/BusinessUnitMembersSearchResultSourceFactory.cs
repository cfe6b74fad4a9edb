/*
 * Turns a business unit's membership rules into one search result source that returns its members.
 * CreateNonPipelinedSource walks the sorted rules backwards. Along the way it collects the member
 * GUIDs of enabled exclude rules and hands the set gathered so far to CreateSourceForRule for each
 * enabled include rule. That method either delegates to a rule that builds its own source or wraps
 * the rule's member GUIDs, minus excluded ones, in a GUID-based source. The per-rule sources are
 * merged into an aggregate that can skip some extra COM errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
    internal class BusinessUnitMembersSearchResultSourceFactory : SearchResultSourceFactoryBase
    {
        private readonly IAdmObject rulesHolder;
        private readonly IAdmBusinessUnitMembershipRules rules;

        public BusinessUnitMembersSearchResultSourceFactory(
            IAdmObject rulesHolder,
            IAdmBusinessUnitMembershipRules rules)
        {
            this.rulesHolder = rulesHolder;
            this.rules = rules;
        }

        protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, ClientContext clientContext)
        {
            // Stays null until an enabled exclude rule yields at least one GUID, so include rules
            // reached before that get no exclusion filter.
            HashSet<Guid>? guidsToExclude = null;

            var sources = new List<ISearchResultSource>();

            if (!rules.Sorted)
                rules.Sort();

            try
            {
                // Walking from the last index down means an exclude rule filters only include
                // rules at lower indices: sorted [include A, exclude B] visits B first, so A's
                // source omits B's members.
                for (var i = rules.Count - 1; i >= 0; i--)
                {
                    var rule = (IBusinessUnitMembershipRule)rules.GetObject(i);
                    if (rule.Disabled)
                        continue;
                    
                    if (rule.Exclude)
                    {
                        Guid[] ruleGuids = Array.ConvertAll(GetRuleMemberGuids(rule, clientContext), obj => new Guid((byte[])obj));
                        if (ruleGuids.Length == 0)
                            continue;
                        
                        if (guidsToExclude == null)
                            guidsToExclude = new HashSet<Guid>(ruleGuids);
                        else if (!guidsToExclude.IsSupersetOf(ruleGuids))
                        {
                            // A new set is built instead of adding to the current one, so a set
                            // already passed for higher-indexed include rules is not changed in
                            // place.
                            guidsToExclude = new HashSet<Guid>(guidsToExclude);
                            guidsToExclude.UnionWith(ruleGuids);
                        }
                        continue;
                    }

                    var source = CreateSourceForRule(rule, guidsToExclude, clientContext);
                    if (source != null)
                    {
                        sources.Add(source);
                    }
                }

                // Duplicate tracking is turned on only when several sources might return the same
                // object.
                if (sources.Count == 0)
                    return new EmptySearchResultSource(clientContext);
                else
                    return new BusinessUnitMembersSearchResultSource(sources, sources.Count > 1, clientContext);
            }
            catch (Exception)
            {
                // On failure, sources built so far are disposed where they support it, then the
                // exception is rethrown.
                foreach (var source in sources)
                {
                    (source as IDisposable)?.Dispose();
                }
                throw;
            }
        }

        private ISearchResultSource? CreateSourceForRule(IBusinessUnitMembershipRule rule, HashSet<Guid>? objectsToExclude, ClientContext clientContext)
        {
            if (rule is IBusinessUnitMembersSearchResultSourceProvider provider)
                return provider.GetMembersSearchResultSource(rulesHolder, objectsToExclude, clientContext);

            var ruleGuids = GetRuleMemberGuids(rule, clientContext);
            if (ruleGuids.Length > 0)
            {
                if (objectsToExclude != null)
                {
                    // Example: members {A, B} with exclusion set {B} leave {A}; with {A, B}
                    // nothing is left and null is returned.
                    ruleGuids = ruleGuids.Where(guidBinary => !objectsToExclude.Contains(new Guid((byte[])guidBinary))).ToArray();
                }
                if (ruleGuids.Length > 0)
                    return new ObjectGuidSearchResultSource(ruleGuids, false, null, clientContext);
            }

            return null;
        }

        private object[] GetRuleMemberGuids(IBusinessUnitMembershipRule rule, ClientContext clientContext)
        {
            // TreatExcludeRulesAsInclude makes exclude rules report their members as included, so
            // one call lists GUIDs for both kinds of rule.
            var options = new BusinessUnitIncludeMembersOptions() { RulesHolder = rulesHolder, TreatExcludeRulesAsInclude = true };
            var allMembersBuilder = new BusinessUnitMemberListBuilder(clientContext, false, System.Threading.CancellationToken.None);
            rule.IncludeMembers(allMembersBuilder, options, System.Threading.CancellationToken.None);
            return allMembersBuilder.BuildMemberGuids();
        }

        private class BusinessUnitMembersSearchResultSource : AggregateSearchResultSource
        {
            public BusinessUnitMembersSearchResultSource(
                ICollection<ISearchResultSource> innerSources,
                bool trackDuplicates,
                ClientContext? clientContext)
                : base(innerSources, false, trackDuplicates, clientContext)
            { }

            protected override bool CanSkipException(System.Runtime.InteropServices.COMException exception)
            {
                if (base.CanSkipException(exception))
                    return true;
                
                return 
                    exception.ErrorCode == Interop.ComHresult.FromWin32(8240) ||
                    exception.ErrorCode == Interop.ComHresult.FromWin32(8254) ||
                    exception.ErrorCode == Interop.ComHresult.FromWin32(8207) ||
                    exception.ErrorCode == Interop.ComHresult.FromWin32(8250) ||
                    exception.ErrorCode == -2147463167;
            }
        }
    }
}
