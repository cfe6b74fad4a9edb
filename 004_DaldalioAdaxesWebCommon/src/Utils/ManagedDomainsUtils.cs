/*
 * Answers lookups over the domains returned by IAdaxesService.GetManagedDomains, which are cached
 * per instance on first use. Lookups can go by name, by forest, or by the domain an object's DN
 * belongs to, and can keep only domains whose status is operating. When the cache is built, each
 * domain whose Exchange organization types the service left unset gets them filled in. The fill
 * uses the domain's on-premise flag and a single check for Exchange-enabled cloud tenants. All
 * name and forest comparisons ignore case, and nothing in this class refreshes the cache.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Office365;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class ManagedDomainsUtils : IManagedDomainsUtils
    {
        private IAdaxesService adaxesService;
        private IAdmObjectProvider admObjectProvider;

        /// <summary>
        /// Stays null until the first GetManagedDomains call. It is assigned only after
        /// CreateManagedDomains returns, so a failed build leaves it null and the next call tries
        /// again.
        /// </summary>
        private List<ManagedDomain> adaxesManagedDomains;

        public ManagedDomainsUtils(IAdaxesService adaxesService,
            IAdmObjectProvider admObjectProvider)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException("adaxesService");
            }
            if (admObjectProvider == null)
            {
                throw new ArgumentNullException("admObjectProvider");
            }
            this.adaxesService = adaxesService;
            this.admObjectProvider = admObjectProvider;
        }

        /// <summary>
        /// With operatingOnly false the result is the cached list itself, not a copy; with true it
        /// is a new filtered list.
        /// </summary>
        public IList<ManagedDomain> GetAllDomains(bool operatingOnly)
        {
            return GetManagedDomains(operatingOnly);
        }

        /// <summary>
        /// Searches domains of every status and returns null when no Name matches.
        /// </summary>
        public ManagedDomain GetDomain(string domainName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

            foreach (ManagedDomain managedDomain in GetManagedDomains(false))
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(managedDomain.Name, domainName))
                {
                    return managedDomain;
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown name yields an empty array rather than null.
        /// </summary>
        public IList<ManagedDomain> GetDomainsFromSameForest(string domainName)
        {
            ManagedDomain managedDomain = GetDomain(domainName);
            if (managedDomain == null)
            {
                return new ManagedDomain[] { };
            }
            return GetDomainsFromSameForest(managedDomain);
        }

        /// <summary>
        /// Compares ForestName, ignoring case, among operating domains only. The given domain is
        /// therefore left out of the result when it is not operating itself.
        /// </summary>
        public IList<ManagedDomain> GetDomainsFromSameForest(ManagedDomain domain)
        {
            #region input validation
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            #endregion

            List<ManagedDomain> managedDomains = new List<ManagedDomain>();

            foreach (ManagedDomain managedDomain in GetManagedDomains(true))
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(managedDomain.ForestName, domain.ForestName))
                {
                    managedDomains.Add(managedDomain);
                }
            }
            return managedDomains;
        }

        public ManagedDomain GetObjectDomain(string objectDN)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectDN, "objectDN");

            List<ManagedDomain> managedDomains = GetManagedDomains(false);
            return GetObjectDomain(objectDN, managedDomains);
        }

        public ManagedDomain GetObjectDomain(DN objectDN)
        {
            if (objectDN == null)
                throw new ArgumentNullException("objectDN");

            List<ManagedDomain> managedDomains = GetManagedDomains(false);
            return GetObjectDomain(objectDN, managedDomains);
        }

        /// <summary>
        /// Returns null when the DN's domain is not managed. Unlike GetDomainsFromSameForest, the
        /// result includes domains of every status.
        /// </summary>
        public IList<ManagedDomain> GetObjectForestDomains(string objectDN)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectDN, "objectDN");

            List<ManagedDomain> managedDomains = GetManagedDomains(false);
            ManagedDomain managedDomain = GetObjectDomain(objectDN, managedDomains);
            if (managedDomain == null)
            {
                return null;
            }

            List<ManagedDomain> sameForestDomains = new List<ManagedDomain>();
            foreach (ManagedDomain md in managedDomains)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(md.ForestName, managedDomain.ForestName))
                {
                    sameForestDomains.Add(md);
                }
            }

            return sameForestDomains;
        }

        private ManagedDomain GetObjectDomain(string objectDN, IReadOnlyCollection<ManagedDomain> managedDomains)
        {
            return GetObjectDomain(new DN(objectDN), managedDomains);
        }

        /// <summary>
        /// Compares the domain name that Transform.ExtractDomainNameFromDN derives from the DN with
        /// each domain's Name, ignoring case, and returns the first match or null.
        /// </summary>
        private ManagedDomain GetObjectDomain(DN objectDN, IReadOnlyCollection<ManagedDomain> managedDomains)
        {
            string domainName = Transform.ExtractDomainNameFromDN(objectDN);
            return managedDomains.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.Name, domainName));
        }

        private List<ManagedDomain> GetManagedDomains(bool operatingOnly)
        {
            if (adaxesManagedDomains == null)
            {
                adaxesManagedDomains = CreateManagedDomains();
            }

            // Filtering keeps only ADM_MANAGEDDOMAINSTATUS_OPERATING domains and allocates a new
            // list on every call.
            if (operatingOnly)
            {
                List<ManagedDomain> domains = new List<ManagedDomain>();
                foreach (ManagedDomain md in adaxesManagedDomains)
                {
                    if (md.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
                    {
                        domains.Add(md);
                    }
                }
                return domains;
            }

            return adaxesManagedDomains;
        }

        /// <summary>
        /// Copies each service domain into a new ManagedDomain, and completes
        /// AvailableExchangeOrganizationTypes when it is null. It starts from NONE, adds O365 when
        /// some cloud tenant has Exchange, and adds ONPREMISE when the domain has on-premise
        /// Exchange. For example, tenants with Exchange and no on-premise Exchange give NONE |
        /// O365. A domain that already has a value keeps it.
        /// </summary>
        private List<ManagedDomain> CreateManagedDomains()
        {
            // Stays null until the first domain needs it, so the cloud container is queried at
            // most once per build, and not at all when every domain already has its types.
            bool? tenantsWithExchange = null;

            var adaxesDomains = adaxesService.GetManagedDomains();
            var managedDomains = new List<ManagedDomain>(adaxesDomains.Count);
            foreach (ManagedDomain md in adaxesDomains)
            {
                ADM_EXCHANGE_ORGTYPE_ENUM? exOrgType = md.AvailableExchangeOrganizationTypes;
                if (!exOrgType.HasValue)
                {
                    if (!tenantsWithExchange.HasValue)
                    {
                        try
                        {
                            IAdmO365ContainerWrapper o365Container =
                                (IAdmO365ContainerWrapper)admObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.CloudServicesO365);
                            // Exceptions other than DirectoryObjectNotFoundException propagate and
                            // abort the whole build.
                            tenantsWithExchange = o365Container.HasTenantsWithExchange();
                        }
                        catch (DirectoryObjectNotFoundException)
                        {
                            // If the container is absent then consider there are no Exchange-enabled tenants.
                            tenantsWithExchange = false;
                        }
                    }

                    exOrgType = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_FLAG_NONE;
                    if (tenantsWithExchange.Value)
                    {
                        exOrgType |= ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_FLAG_O365;
                    }
                    if (md.IsExchangeOnPremise)
                    {
                        exOrgType |= ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_FLAG_ONPREMISE;
                    }
                }

                managedDomains.Add(new ManagedDomain(
                    md.Guid,
                    md.Name,
                    md.NetbiosName,
                    md.ForestName,
                    md.Status,
                    md.DefaultNamingContext,
                    md.Mode,
                    exOrgType,
                    md.IsRecycleBinEnabled,
                    md.IsExchangeOnPremise));
            }
            return managedDomains;
        }
    }
}
