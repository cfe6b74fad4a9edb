/*
 * Builds a directory searcher for a BusinessUnitMembersScopeDto. It asks the configuration
 * provider's business unit queries for the unit's member GUIDs and caches them on the instance. It
 * turns those GUIDs into criteria and runs them across all domains, starting from the well-known
 * root object.
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.App.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes;

[ServiceRegistration]
public class
    BusinessUnitMembersScopeDirectorySearcherBuilder : ScopeDirectorySearcherBuilder<BusinessUnitMembersScopeDto> {
    private readonly IAdaxesConfigurationObjectProvider configObjectProvider;

    public BusinessUnitMembersScopeDirectorySearcherBuilder(
        BusinessUnitMembersScopeDto scope,
        ICreateDirectorySearcherContext context,
        IAdaxesConfigurationObjectProvider configObjectProvider) : base(scope, context) {
        this.configObjectProvider =
            configObjectProvider ?? throw new ArgumentNullException(nameof(configObjectProvider));
    }

    protected override IDirectorySearcher BuildSearcherCore() {
        // An empty member array falls back to Criteria.CreateVoid. Otherwise the GUIDs, together
        // with "*", build the criteria that ApplyAppSpecificCriteria then adjusts.
        var criteria = GetBusinessUnitMemberGuids() is var memberGuids and not [] ?
            ApplyAppSpecificCriteria(Criteria.Create(memberGuids, "*")) : Criteria.CreateVoid();

        var pdc = Context.DirectoryObjectProvider.GetWellKnownObject(Adaxes.Models.WellKnownDirectoryObject.Root);
        // Starting from the root, the search covers every domain rather than a single one.
        var searcher = pdc.As<ICrossDomainSearch>().FindInAllDomains();
        searcher.Criteria = criteria;

        return searcher;
    }

    private Guid[] GetBusinessUnitMemberGuids() {
        // The query runs only while the cached field is still null. If the query itself returns
        // null, it runs again on the next call.
        if (businessUnitMemberGuids == null) {
            IBusinessUnitQueries businessUnitQueries = configObjectProvider.GetBusinessUnitQueries();
            businessUnitMemberGuids = businessUnitQueries.GetBusinessUnitMemberGuids(Scope.BusinessUnit);
        }


        return businessUnitMemberGuids;
    }

    private Guid[] businessUnitMemberGuids;
}
