/*
 * Base class for scopes centred on the signed-in user. It works out which managed domains relate
 * to that user and turns them into search roots through the top-level object provider. Subclasses
 * build their criteria, call GetSearchRoots, and create one searcher per root. When the domain
 * list is not empty, the user's own domain is its first entry, and that entry is passed to the
 * provider separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
	public abstract class MyObjectsScopeDirectorySearcherBuilder<T>
		: ScopeDirectorySearcherBuilder<T> where T : DirectorySearchScopeDto
	{
		private readonly ITopLevelDirectoryObjectProvider topObjectProvider;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;

		protected MyObjectsScopeDirectorySearcherBuilder(T scope, ICreateDirectorySearcherContext context,
			ITopLevelDirectoryObjectProvider topObjectProvider, IAuthenticatedUserInfoProvider authUserInfoProvider)
			: base(scope, context)
		{
			this.topObjectProvider = topObjectProvider;
			this.authUserInfoProvider = authUserInfoProvider;
		}

		protected override bool ReturnDesiredObjectsFirst => false;

		protected IAuthenticatedUserInfoProvider AuthUserInfoProvider => authUserInfoProvider;

		/// <summary>
		/// Returns an empty list when no related domain is found. Otherwise it asks the provider
		/// for search roots, passing the user's domain name apart from the full name list.
		/// </summary>
		protected IList<IDirectoryObject> GetSearchRoots(bool allDomainsAreAllowed = false)
		{
			var domains = GetCurrentUserRelatedDomains(allDomainsAreAllowed);
			if (domains.Count <= 0)
			{
				return [];
			}

			var domainNames = domains.Select(d => d.Name).ToArray();
			var topDirectoryObjects =
				topObjectProvider.GetForSearch(domains[0].Name, domainNames);

			return topDirectoryObjects.Select(x => x.Object).ToArray();
		}

		/// <summary>
		/// Returns an empty list if ManagedDomainsUtils finds no domain for the user's domain name.
		/// Otherwise it starts with that domain and adds others by one of three rules. With
		/// allDomainsAreAllowed, it adds every other on-premises domain. For an Azure AD user
		/// domain, it adds the domains named in that domain's synced list. In any other case, it
		/// adds on-premises domains from the same forest or from other forests that list the user's
		/// domain as synced. All name comparisons ignore case.
		/// </summary>
		protected IReadOnlyList<ManagedDomainInfo> GetCurrentUserRelatedDomains(bool allDomainsAreAllowed)
		{
			var userInfo = authUserInfoProvider.GetAuthUserInfo();

			var userDomain = Context.ManagedDomainsUtils.GetDomain(userInfo.DomainName);
			if (userDomain == null)
			{
				return [];
			}

			var userDomains = new List<ManagedDomainInfo>();
			userDomains.Add(userDomain);
			if (allDomainsAreAllowed)
			{
				var domains = Context.ManagedDomainsUtils.GetDomains(DirectoryTypes.OnPremise, false);
				foreach (var domain in domains)
				{
					if (!StringComparer.OrdinalIgnoreCase.Equals(domain.Name, userDomain.Name))
					{
						userDomains.Add(domain);
					}
				}
			}
			else if (userDomain.DomainType == DirectoryType.AzureAD)
			{
				if (!userDomain.SyncedDomainNames.IsNullOrEmpty())
				{
					userDomains.AddRange(Context.ManagedDomainsUtils.GetDomains(userDomain.SyncedDomainNames));
				}
			}
			else
			{
				// A user in on-premises domain A of forest F gets A first, then B if B is in F,
				// and C from another forest only if C's synced list contains A's name.
				var domains = Context.ManagedDomainsUtils.GetDomains(DirectoryTypes.OnPremise, false);
				foreach (var domain in domains)
				{
					if (!StringComparer.OrdinalIgnoreCase.Equals(userDomain.Name, domain.Name))
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(userDomain.ForestName, domain.ForestName))
						{
							userDomains.Add(domain);
						}
						else if (!domain.SyncedDomainNames.IsNullOrEmpty())
						{
							bool syncedDomainFound = Array.Exists(domain.SyncedDomainNames,
								syncedDomain =>
									StringComparer.OrdinalIgnoreCase.Equals(syncedDomain, userDomain.Name));

							if (syncedDomainFound)
							{
								userDomains.Add(domain);
							}
						}
					}
				}
			}

			return userDomains;
		}
	}
}
