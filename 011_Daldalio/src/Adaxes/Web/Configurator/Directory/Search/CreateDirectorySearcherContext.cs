/*
 * Supplies the directory searcher context with a configurator-specific step. Before searching, the
 * common browsing criteria from the configuration utilities are added, but only when the search
 * base lies in a domain.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.Directory.Search
{
  [ServiceRegistration(typeof(ICreateDirectorySearcherContext))]
  public class CreateDirectorySearcherContext : BaseCreateDirectorySearcherContext
  {
    private readonly IConfigurationUtils configurationUtils;

    public CreateDirectorySearcherContext(
        System.Collections.Generic.IEnumerable<IDirectorySearchScopeHandler> createSearcherHandlers,
        IDirectoryObjectProvider directoryObjectProvider,
        IManagedDomainsUtils managedDomainsUtils,
        Core.Directory.Search.ICriteriaUtils criteriaUtils,
        IConfigurationUtils configurationUtils
        ) : base(createSearcherHandlers, directoryObjectProvider, managedDomainsUtils, criteriaUtils)
    {
      this.configurationUtils = configurationUtils;
    }

    /// <summary>
    /// The base DN is parsed and its domain name extracted. If that name is null or empty, the
    /// criteria come back unchanged. Otherwise the configuration utilities return the criteria to
    /// use.
    /// </summary>
    public override Criteria ApplyAppSpecificRestrictions(Criteria criteria, string baseObjectDN)
    {
      var objectDN = new DN(baseObjectDN);
      var domainName = Transform.ExtractDomainNameFromDN(objectDN);

      object domainFilter = null;
      if (!string.IsNullOrEmpty(domainName))
        return configurationUtils.ApplyCommonBrowsingCriteria(criteria, domainFilter as string[]);

      return criteria;
    }
  }
}
