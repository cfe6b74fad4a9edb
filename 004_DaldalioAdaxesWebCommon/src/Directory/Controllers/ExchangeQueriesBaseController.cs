/*
 * Provides a base for Exchange query controllers that resolves which managed on-premise domains a
 * request covers. It then loads each domain's Exchange operations from the directory and gathers
 * mailbox databases across them. GetMailboxStoragesForDomains drives this path: it filters the
 * requested names through GetAffectedDomainNames, wraps each domain with
 * GetManagedDomainOpsWrappers, and collects databases once per Exchange server.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    [Authorize]
    [ApiController]
    public abstract class ExchangeQueriesBaseController : DirectoryControllerBase
    {
        /// <summary>
        /// Route prefix shared by derived controllers that serve Exchange queries.
        /// </summary>
        public const string ExchangeQueriesRoutePrefix = "api/exchangeQueries";

        private readonly IAdaxesService adaxesService;
        private readonly IManagedDomainsUtils managedDomainsUtils;

        protected ExchangeQueriesBaseController(
            IDirectoryObjectProvider directoryObjectProvider,
            IHostAppOperationsSettings hostAppRestrictions,
            IAdaxesService adaxesService,
            IManagedDomainsUtils managedDomainsUtils)
            : base(directoryObjectProvider, hostAppRestrictions)
        {
            // Both services are required, and the constructor fails immediately with
            // ArgumentNullException if either is null.
            if (adaxesService == null)
            {
                throw new System.ArgumentNullException("adaxesService");
            }

            if (managedDomainsUtils == null)
            {
                throw new System.ArgumentNullException("managedDomainsUtils");
            }

            this.adaxesService = adaxesService;
            this.managedDomainsUtils = managedDomainsUtils;
        }

        /// <summary>
        /// Returns the managed domains that have on-premise Exchange, optionally narrowed to the
        /// requested names. The result keeps the order and casing of the managed list.
        /// </summary>
        protected List<string> GetAffectedDomainNames(string[] domainNames)
        {
            List<string> managedDomains = this.GetExchangeDomainNames();

            // A null or empty request means all Exchange-enabled managed domains.
            if (domainNames == null || domainNames.Length == 0)
            {
                return managedDomains;
            }

            List<string> affectedDomains = new List<string>();
            // The request is intersected case-insensitively, and unmanaged names are dropped. For
            // example, managed ["a.com", "B.com"] with a request of ["b.com", "x.com"] yields
            // ["B.com"].
            HashSet<string> domains = new HashSet<string>(domainNames, System.StringComparer.OrdinalIgnoreCase);

            foreach (string domain in managedDomains)
            {
                if (domains.Contains(domain))
                {
                    affectedDomains.Add(domain);
                }
            }

            return affectedDomains;
        }

        /// <summary>
        /// Resolves each domain to its object under the well-known managed domains container,
        /// awaiting one at a time. The results come back in input order.
        /// </summary>
        protected async Task<List<IManagedDomainExchangeOps>> GetManagedDomainOpsWrappers(List<string> domainNames)
        {
            if (domainNames == null)
            {
                throw new System.ArgumentNullException("domainNames");
            }

            List<IManagedDomainExchangeOps> result = new List<IManagedDomainExchangeOps>();
            string managedDomainsContainerAdsPath = this.adaxesService.GetWellKnowObjectPath("ManagedDomains");
            Adsi.AdsPath managedDomainsContainerAdsPathObj = new Adsi.AdsPath(managedDomainsContainerAdsPath);

            foreach (string domainName in domainNames)
            {
                // Each domain's object key is the DN of the child "dc=<domainName>" under that
                // container.
                Rdn rdn = new Rdn("dc", domainName);
                Adaxes.Models.DirectoryObjectKey key = new Adaxes.Models.DNDirectoryObjectKey(managedDomainsContainerAdsPathObj.CreateChildPath(rdn.ToString()).DN);
                IDirectoryObject managedDomainOps = await this.DirectoryObjectProvider.GetObjectAsync<IDirectoryObject>(key);
                result.Add(managedDomainOps.As<IManagedDomainExchangeOps>());
            }

            return result;
        }


        protected async Task<MailboxDatabaseDto[]> GetMailboxStoragesForDomains(string[] domains)
        {
            List<string> domainNames = this.GetAffectedDomainNames(domains);
            // One Exchange server can be found through several domains. Keying on its object GUID
            // means each server's databases are added only once.
            HashSet<System.Guid> processedServers = new HashSet<System.Guid>();
            List<MailboxDatabaseDto> result = new List<MailboxDatabaseDto>();

            foreach (IManagedDomainExchangeOps domainOps in await this.GetManagedDomainOpsWrappers(domainNames))
            {
                foreach (IExchangeServer server in domainOps.FindAvailableExchangeServers())
                {
                    System.Guid serverId = server.GetObjectGuid();
                    if (processedServers.Add(serverId))
                    {
                        result.AddRange(System.Array.ConvertAll(server.GetMailboxDatabases(), db => { return db.ToDatabaseDto(); }));
                    }
                }
            }

            return result.ToArray();
        }

        private List<string> GetExchangeDomainNames()
        {
            List<string> retVal = new List<string>();
            // Keeps only on-premise managed domains whose available Exchange organization types
            // include the OnPremise flag.
            IReadOnlyList<Web.Core.Common.ManagedDomainInfo> managedDomains = this.managedDomainsUtils.GetDomains(Adaxes.Directory.DirectoryTypes.OnPremise, true);
            foreach (Web.Core.Common.ManagedDomainInfo domain in managedDomains)
            {
                if ((domain.AvailableExchangeOrganizationTypes & Adaxes.Models.Directory.Exchange.ExchangeOrgTypes.OnPremise) > 0)
                {
                    retVal.Add(domain.Name);
                }
            }

            return retVal;
        }
    }
}
