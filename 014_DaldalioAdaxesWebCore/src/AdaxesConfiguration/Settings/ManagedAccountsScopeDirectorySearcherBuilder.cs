/*
 * Builds the directory searcher for the managed-accounts scope. It takes the managed domains
 * object and starts a search across all of its domains. It then assigns the criteria the base
 * class returns for the accounts-to-be-licensed well-known criteria, replacing whatever criteria
 * the search began with.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings;

[ServiceRegistration]
public class ManagedAccountsScopeDirectorySearcherBuilder : ScopeDirectorySearcherBuilder<ManagedAccountsScopeDto>
{
    public ManagedAccountsScopeDirectorySearcherBuilder(ManagedAccountsScopeDto scope, ICreateDirectorySearcherContext context)
        : base(scope, context) { }

    protected override IDirectorySearcher BuildSearcherCore()
    {
        var searcher = this.Context.DirectoryObjectProvider.GetWellKnownObject(Models.WellKnownDirectoryObject.ManagedDomains).As<ICrossDomainSearch>().FindInAllDomains();
        searcher.Criteria = ApplyAppSpecificCriteria(WellKnownCriteria.AccountsToBeLicensed, null);

        return searcher;
    }
}
