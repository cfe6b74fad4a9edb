using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Answers over the managed-domain list of the service the request talks to; that list is
	/// cached and refreshed by the service wrapper itself. Domain names match case-insensitively.
	/// </summary>
	[ServiceRegistration(typeof(IManagedDomainsUtils))]
	public class ManagedDomainsUtils : IManagedDomainsUtils
	{
		private readonly IAdaxesService adaxesService;

		public ManagedDomainsUtils(IAdaxesService adaxesService)
		{
			this.adaxesService = adaxesService ?? throw new ArgumentNullException(nameof(adaxesService));
		}

		public IReadOnlyList<ManagedDomainInfo> GetDomains(DirectoryTypes directoryType, bool operatingOnly)
		{
			return adaxesService.ManagedDomains
				.Where(x => ((int)directoryType & (int)x.DomainType) != 0)
				.Where(x => !operatingOnly || x.Status == ManagedDomainStatus.Running)
				.ToList();
		}

		public IReadOnlyList<ManagedDomainInfo> GetDomains(IEnumerable<string> names)
		{
			if (names == null)
			{
				throw new ArgumentNullException(nameof(names));
			}

			// Names that no managed domain carries are skipped; domains of any status are returned.
			var result = new List<ManagedDomainInfo>();
			foreach (string name in names)
			{
				ManagedDomainInfo domain = FindDomain(name);
				if (domain != null && !result.Contains(domain))
				{
					result.Add(domain);
				}
			}
			return result;
		}

		public ManagedDomainInfo GetDomain(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));

			// Non-operating domains are included here.
			return FindDomain(domainName);
		}

		public IReadOnlyList<ManagedDomainInfo> GetDomainsFromSameForest(string domainName)
		{
			ManagedDomainInfo domain = GetDomain(domainName);
			if (domain == null)
			{
				return null;
			}
			return GetDomainsFromSameForest(domain);
		}

		public IReadOnlyList<ManagedDomainInfo> GetDomainsFromSameForest(ManagedDomainInfo domain)
		{
			if (domain == null)
			{
				throw new ArgumentNullException(nameof(domain));
			}

			// Only operating domains are returned, while the domain being looked up may have any
			// status.
			return adaxesService.ManagedDomains
				.Where(x => x.Status == ManagedDomainStatus.Running)
				.Where(x => StringComparer.OrdinalIgnoreCase.Equals(x.ForestName, domain.ForestName))
				.Where(x => !StringComparer.OrdinalIgnoreCase.Equals(x.Name, domain.Name))
				.ToList();
		}

		public ManagedDomainInfo GetObjectDomain(string objectDN)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectDN, nameof(objectDN));

			// An ADsPath is reduced to its distinguished name first.
			if (AdsPath.TryParse(objectDN, out AdsPath adsPath))
			{
				objectDN = adsPath.DN;
				if (string.IsNullOrEmpty(objectDN))
				{
					return null;
				}
			}
			return GetObjectDomain(new DN(objectDN));
		}

		public ManagedDomainInfo GetObjectDomain(DN objectDN)
		{
			if (objectDN == null)
			{
				throw new ArgumentNullException(nameof(objectDN));
			}

			return FindDomain(Transform.ExtractDomainNameFromDN(objectDN));
		}

		public IReadOnlyList<ManagedDomainInfo> GetObjectForestDomains(string objectDN)
		{
			ManagedDomainInfo domain = GetObjectDomain(objectDN);
			if (domain == null)
			{
				// Null, not an empty list, when the DN's domain isn't managed.
				return null;
			}

			// The forest list includes the object's own domain and domains of any status.
			return adaxesService.ManagedDomains
				.Where(x => StringComparer.OrdinalIgnoreCase.Equals(x.ForestName, domain.ForestName))
				.ToList();
		}

		public DirectoryTypes GetAllDirectoryTypes()
		{
			// The types of all managed domains combined; None when no domain is managed.
			DirectoryTypes result = DirectoryTypes.None;
			foreach (ManagedDomainInfo domain in adaxesService.ManagedDomains)
			{
				result = (DirectoryTypes)((int)result | (int)domain.DomainType);
			}
			return result;
		}

		public bool IsDomainVisible(IDirectoryObject domainDns)
		{
			if (domainDns == null)
			{
				throw new ArgumentNullException(nameof(domainDns));
			}
			return IsDomainVisible(domainDns.GetObjectDN());
		}

		public bool IsDomainVisible(DirectoryObjectDto domainDns)
		{
			if (domainDns == null)
			{
				throw new ArgumentNullException(nameof(domainDns));
			}
			return IsDomainVisible(domainDns.DN);
		}

		/// <summary>
		/// A managed domain is shown only while it operates; a domain the service does not manage
		/// is not hidden here.
		/// </summary>
		private bool IsDomainVisible(string domainDN)
		{
			ManagedDomainInfo domain = GetObjectDomain(domainDN);
			return domain == null || domain.Status == ManagedDomainStatus.Running;
		}

		private ManagedDomainInfo FindDomain(string domainName)
		{
			// The first case-insensitive match wins.
			return adaxesService.ManagedDomains.FirstOrDefault(
				x => StringComparer.OrdinalIgnoreCase.Equals(x.Name, domainName));
		}
	}
}
