/*
 * Supplies the directory objects shown at the top of a browse tree and used as roots for searches.
 * On every call it picks one of two strategies: configured explicit roots when the configuration
 * returns a root list, otherwise the managed domains. Each public method forwards to that
 * strategy, which reaches back into the owner's injected services. The browse list is cached
 * through the shared cache only when built with no domain filter, and later calls read the entry
 * through GetObjects with their own domain list. TopDNs reduces DNs to those not nested under
 * another, for search roots and discovered domain containers.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects {
	using DirectoryObjectReference = Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

	[ServiceRegistration(typeof(ITopLevelDirectoryObjectProvider))]
	public class TopLevelDirectoryObjectProvider : ITopLevelDirectoryObjectProvider {
		private readonly IDirectoryObjectProvider objectProvider;
		private readonly IManagedDomainsUtils managedDomains;
		private readonly IConfigurationUtils configUtils;
		private readonly IValueReferenceUtils valueRefs;
		private readonly ITopLevelDirectoryObjectCache cache;

		public TopLevelDirectoryObjectProvider(
			IDirectoryObjectProvider objectProvider,
			IManagedDomainsUtils managedDomains,
			IConfigurationUtils configUtils,
			IValueReferenceUtils valueRefs,
			ITopLevelDirectoryObjectCache cache) {
			this.objectProvider = objectProvider;
			this.managedDomains = managedDomains;
			this.configUtils = configUtils;
			this.valueRefs = valueRefs;
			this.cache = cache;
			}

		public DirectoryTypes GetDirectoryTypes() {
			return Strategy.GetDirectoryTypes();
		}

		public IList<TopLevelDirectoryObject> GetForBrowse(IList<string> allowedDomains) {
			return Strategy.GetForBrowse(allowedDomains);
		}

		public IList<TopLevelDirectoryObject> GetForSearch(string defaultDomain, IList<string> allowedDomains) {
			return Strategy.GetForSearch(defaultDomain, allowedDomains);
		}

		public DirectorySearchScopeDto CreateDescendantsSearchScope(CriteriaDto criteria, string defaultDomain = null, string[] domains = null) {
			return Strategy.CreateDescendantsSearchScope(criteria, defaultDomain, domains);
		}

		/// <summary>
		/// Re-reads the configuration and creates a fresh strategy on each access, so a change to
		/// the configured roots takes effect on the next call. A null root list, not an empty one,
		/// selects the managed-domains strategy; an empty array yields an explicit strategy with no
		/// roots.
		/// </summary>
		private ProviderStrategy Strategy {
			get {
				DirectoryRootDto[] explicitRoots = configUtils.GetTopLevelObjects();
				if (explicitRoots != null) {
					return new ExplicitObjectsProviderStrategy(this, explicitRoots);
				}

				return new ManagedDomainsProviderStrategy(this);
			}
		}

		private abstract class ProviderStrategy {
			private readonly TopLevelDirectoryObjectProvider owner;
			public abstract bool ExplicitlyDefined { get; }

			public abstract DirectoryTypes GetDirectoryTypes();
			public abstract IList<TopLevelDirectoryObject> GetForBrowse(IList<string> allowedDomains);
			public abstract IList<TopLevelDirectoryObject> GetForSearch(string defaultDomain, IList<string> allowedDomains);
			public abstract DirectorySearchScopeDto CreateDescendantsSearchScope(CriteriaDto criteria, string defaultDomain, string[] domains);

			protected ProviderStrategy(TopLevelDirectoryObjectProvider owner) {
				this.owner = owner;
			}

			protected TopLevelDirectoryObjectProvider Owner {
				get {
					return owner;
				}
			}
		}

		private class ExplicitObjectsProviderStrategy : ProviderStrategy {
			private readonly DirectoryRootDto[] roots;

			public ExplicitObjectsProviderStrategy(TopLevelDirectoryObjectProvider owner, DirectoryRootDto[] roots)
				: base(owner) {
				this.roots = roots;
				}

			public override bool ExplicitlyDefined {
				get {
					return true;
				}
			}

			/// <summary>
			/// ORs together the directory type of every browse root; with no roots the result stays
			/// None.
			/// </summary>
			public override DirectoryTypes GetDirectoryTypes() {
				IList<TopLevelDirectoryObject> topLevelObjects = GetForBrowse(null);
				DirectoryTypes result = DirectoryTypes.None;
				foreach (TopLevelDirectoryObject obj in topLevelObjects) {
					result |= (DirectoryTypes)obj.Object.DirectoryType;
				}
				return result;
			}

			public override IList<TopLevelDirectoryObject> GetForBrowse(IList<string> allowedDomains) {
				return BuildAll(allowedDomains);
			}

			/// <summary>
			/// Nested roots are dropped first so a subtree search never covers the same objects
			/// twice. When a default domain is given, roots inside a managed domain are moved ahead
			/// of the rest, keeping their relative order. For example, roots [OU=X (unmanaged),
			/// DC=a] become [DC=a, OU=X]. The default domain's value itself is used only as this
			/// switch.
			/// </summary>
			public override IList<TopLevelDirectoryObject> GetForSearch(string defaultDomain, IList<string> allowedDomains) {
				IList<TopLevelDirectoryObject> result = BuildAll(allowedDomains);
				result = RemoveNestedRoots(result);
				if (defaultDomain != null) {
					List<TopLevelDirectoryObject> domainRelated = new List<TopLevelDirectoryObject>(result.Count);
					List<TopLevelDirectoryObject> nonDomainRelated = new List<TopLevelDirectoryObject>(result.Count);
					foreach (TopLevelDirectoryObject o in result) {
						if (Owner.managedDomains.GetObjectDomain(o.Object.GetObjectDN()) != null) {
							domainRelated.Add(o);
						} else {
							nonDomainRelated.Add(o);
						}
					}
					domainRelated.AddRange(nonDomainRelated);
					result = domainRelated;
				}
				return result;
			}

			/// <summary>
			/// Builds one subtree scope per search root and wraps them in a single aggregate scope;
			/// no roots gives an aggregate with no inner scopes.
			/// </summary>
			public override DirectorySearchScopeDto CreateDescendantsSearchScope(CriteriaDto criteria, string defaultDomain, string[] domains) {
				IList<TopLevelDirectoryObject> topLevelObjects = GetForSearch(defaultDomain, domains);
				List<DirectorySearchScopeDto> scopes = new List<DirectorySearchScopeDto>(topLevelObjects.Count);
				foreach (TopLevelDirectoryObject obj in topLevelObjects) {
				var scope = new ChildObjectsScopeDto {
						BaseObject = new DNDirectoryObjectKey(obj.Object.GetObjectDN()),
						Depth = ChildObjectsScopeDepth.Subtree,
						Criteria = criteria
					};
					scopes.Add(scope);
					}
				return new AggregateScopeDto {
					InnerScopes = scopes.ToArray()
					};
			}

			/// <summary>
			/// A cache hit returns immediately, filtered by the requested domains. A cache entry is
			/// created only for the unfiltered build, so a filtered result is never stored. Besides
			/// security roles, the entry depends on AuthUserProperties, matching the template roots
			/// resolved against the authenticated user below.
			/// </summary>
			private IList<TopLevelDirectoryObject> BuildAll(IList<string> domains) {
				ITopLevelDirectoryObjectCacheEntry cacheEntry = Owner.cache.Get();
				if (cacheEntry != null) {
					return cacheEntry.GetObjects(domains);
				}

				if (domains == null) {
					cacheEntry = Owner.cache.Create(TopLevelDirectoryObjectCacheDependencies.SecurityRoles | TopLevelDirectoryObjectCacheDependencies.AuthUserProperties);
				}

				HashSet<string> domainsSet = null;
				if (domains != null) {
					domainsSet = new HashSet<string>(domains, StringComparer.OrdinalIgnoreCase);
				}

				// Root DNs already added are remembered so a container configured twice, or
				// reached by both an id and a template, appears once.
				HashSet<DN> addedObjectDNs = new HashSet<DN>();
				List<TopLevelDirectoryObject> result = new List<TopLevelDirectoryObject>();
				foreach (DirectoryRootDto root in roots) {
					try {
						DirectoryObjectKey key;
						// The continue in the default branch applies to the foreach, skipping
						// roots of any other reference type.
						switch (root.Container.ReferenceType) {
							case DirectoryObjectReference.DirectoryObjectReferenceType.DirectoryObject:
								key = ((DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto)root.Container).Id;
								break;

							case DirectoryObjectReference.DirectoryObjectReferenceType.Template:
								string template = ((DirectoryObjectReference.TemplateDirectoryObjectReferenceDto)root.Container).Template;
								// ThrowIfEmptyResult makes an unresolvable template throw, and the
								// catch below then skips just that root.
								string dn = Owner.valueRefs.ResolveOnAuthUser(template, ResolveValueReferenceOptions.ThrowIfEmptyResult).Trim();
								key = new DNDirectoryObjectKey(dn);
								break;

							default:
								continue;
							}

						IDirectoryObject container = Owner.objectProvider.GetObject(key);
						DN currentDN = new DN(container.GetObjectDN());

						if (!addedObjectDNs.Add(currentDN)) {
							continue;
						}

						// Domain names are taken from each root's DN and compared
						// case-insensitively with the requested list.
						if (domainsSet != null) {
							string domain = Transform.ExtractDomainNameFromDN(currentDN);
							if (!domainsSet.Contains(domain)) {
								continue;
							}
						}

						// A domain root that is not visible is dropped entirely. A visible one
						// that maps to a managed domain becomes a domain object. Otherwise it
						// falls through and is added as a general object.
						if (StringComparer.OrdinalIgnoreCase.Equals(container.Class, "domainDns")) {
							if (!Owner.managedDomains.IsDomainVisible(container)) {
								continue;
							}

							ManagedDomainInfo domain = Owner.managedDomains.GetObjectDomain(currentDN);
							if (domain != null) {
								result.Add(new TopLevelDirectoryObjectDomain(domain, new Lazy<IDirectoryObject>(container)) {
									CustomDisplayName = root.DisplayName
								});
								continue;
							}
						}

						result.Add(new TopLevelDirectoryObjectGeneral(container) {
							CustomDisplayName = root.DisplayName
						});
					}
					catch (Exception) {
					}
				}

				if (cacheEntry != null) {
					cacheEntry.SetObjects(result);
					Owner.cache.Set(cacheEntry);
				}

				return result;
			}

			/// <summary>
			/// Keeps only roots not lying under another root, in their original order. For example,
			/// OU=A,DC=x and OU=B,OU=A,DC=x leave just OU=A,DC=x. When nothing was removed, the
			/// input list itself is returned.
			/// </summary>
			private static IList<TopLevelDirectoryObject> RemoveNestedRoots(IList<TopLevelDirectoryObject> topLevelObjects) {
				TopDNs topDNs = new TopDNs();
				foreach (TopLevelDirectoryObject obj in topLevelObjects) {
					DN objectDN = new DN(obj.Object.GetObjectDN());
					topDNs.AddDN(objectDN);
				}

				IList<DN> result = topDNs.GetResult();
				if (result.Count == topLevelObjects.Count) {
					return topLevelObjects;
				}

				HashSet<DN> set = new HashSet<DN>(result);
				List<TopLevelDirectoryObject> refinedTopLevel = new List<TopLevelDirectoryObject>(set.Count);
				foreach (TopLevelDirectoryObject obj in topLevelObjects) {
					DN objectDN = new DN(obj.Object.GetObjectDN());
					if (result.Contains(objectDN)) {
						refinedTopLevel.Add(obj);
					}
				}

				return refinedTopLevel;
			}
			}

		private class ManagedDomainsProviderStrategy : ProviderStrategy {
			/// <summary>
			/// Object classes that are never treated as top-level containers in a domain that is
			/// itself hidden.
			/// </summary>
			private static readonly HashSet<string> nonContainers = new HashSet<string>(new List<string>() {
				"user",
				"group",
				"computer",
				"contact"
				});

			/// <summary>
			/// Runs after the field initializer, replacing the set with one that also holds the
			/// artificial mailbox and service account classes.
			/// </summary>
			static ManagedDomainsProviderStrategy() {
				List<string> nc = new List<string>(nonContainers);
				nc.AddRange(ObjectClassNames.ArtificialMailboxTypes);
				nc.AddRange(ObjectClassNames.ServiceAccountTypes);
				nonContainers = new HashSet<string>(nc);
			}

			public ManagedDomainsProviderStrategy(TopLevelDirectoryObjectProvider owner)
				: base(owner) {
			}

			public override bool ExplicitlyDefined {
				get {
					return false;
				}
				}

			public override DirectoryTypes GetDirectoryTypes() {
				return Owner.managedDomains.GetAllDirectoryTypes();
			}

			/// <summary>
			/// Each managed domain contributes either itself, when its domain object is visible, or
			/// the highest container objects found inside it. The cache is filled only when no
			/// domain filter is given.
			/// </summary>
			public override IList<TopLevelDirectoryObject> GetForBrowse(IList<string> allowedDomains) {
				ITopLevelDirectoryObjectCacheEntry cacheEntry = Owner.cache.Get();
				if (cacheEntry != null) {
					return cacheEntry.GetObjects(allowedDomains);
				}

				if (allowedDomains == null) {
					cacheEntry = Owner.cache.Create(TopLevelDirectoryObjectCacheDependencies.SecurityRoles);
				}

				List<TopLevelDirectoryObject> objs = new List<TopLevelDirectoryObject>();
				IEnumerable<ManagedDomainInfo> managedDomains = allowedDomains != null
					? Owner.managedDomains.GetDomains(allowedDomains)
					: Owner.managedDomains.GetDomains(DirectoryTypes.All, true);
				foreach (ManagedDomainInfo managedDomain in managedDomains) {
					try {
						DNDirectoryObjectKey domainDnsKey = new DNDirectoryObjectKey(managedDomain.DefaultNamingContext);
						IDirectoryObject domainDns = Owner.objectProvider.GetObjectFast(domainDnsKey);
						if (Owner.managedDomains.IsDomainVisible(domainDns)) {
							objs.Add(CreateTopLevelObject(managedDomain));
							continue;
						}

						AddDomainTopLevelContainers(domainDns, objs);
					}
					catch (Adsi.Exceptions.DirectoryObjectNotFoundException) {
						// keep caching session alive - do not propagate exception
					}
					catch (Adsi.Exceptions.InvalidDomainException) {
						// keep caching session alive - do not propagate exception
					}
					catch (Adsi.Exceptions.DirectoryComException e) when (Interop.ComHresult.GetErrorCode(e.ErrorCode) == Interop.Win32Error.ERROR_DS_SERVER_DOWN) {
						// keep caching session alive - do not propagate exception
					}
				}

				if (cacheEntry != null) {
					cacheEntry.SetObjects(objs);
					Owner.cache.Set(cacheEntry);
				}

				return objs;
			}

			public override IList<TopLevelDirectoryObject> GetForSearch(string defaultDomain, IList<string> allowedDomains) {
				//! do not use cache because we cannot affect defaultDomain caching
				List<TopLevelDirectoryObject> objs = new List<TopLevelDirectoryObject>();
				// The default domain is placed first when it is a known managed domain. The loop
				// below skips it by case-insensitive name so it is not listed twice.
				if (defaultDomain != null) {
					ManagedDomainInfo domain = Owner.managedDomains.GetDomain(defaultDomain);
					if (domain != null) {
						objs.Add(CreateTopLevelObject(domain));
					}
				}

				IEnumerable<ManagedDomainInfo> managedDomains = allowedDomains != null
					? Owner.managedDomains.GetDomains(allowedDomains)
					: Owner.managedDomains.GetDomains(DirectoryTypes.All, true);
				foreach (ManagedDomainInfo managedDomain in managedDomains) {
					if (defaultDomain == null || !defaultDomain.Equals(managedDomain.Name, StringComparison.OrdinalIgnoreCase)) {
						objs.Add(CreateTopLevelObject(managedDomain));
					}
				}

				return objs;
			}

			/// <summary>
			/// Searches under managed domains as one everywhere scope, passing the domain list and
			/// default domain through instead of listing roots.
			/// </summary>
			public override DirectorySearchScopeDto CreateDescendantsSearchScope(CriteriaDto criteria, string defaultDomain, string[] domains) {
				return new EverywhereScopeDto {
					AllowedDomains = domains,
					DefaultDomain = defaultDomain,
					Criteria = criteria
					};
			}

			/// <summary>
			/// The domain object is fetched only when the lazy value is first read, so listing
			/// domains costs no directory lookups.
			/// </summary>
			private TopLevelDirectoryObject CreateTopLevelObject(ManagedDomainInfo domain) {
				Lazy<IDirectoryObject> value = new Lazy<IDirectoryObject>(() => {
					DNDirectoryObjectKey domainDnsKey = new DNDirectoryObjectKey(domain.DefaultNamingContext);
					return Owner.objectProvider.GetObjectFast(domainDnsKey);
					});
				return new TopLevelDirectoryObjectDomain(domain, value);
				}

			/// <summary>
			/// Searches the whole domain for objects of the configured container classes, excluding
			/// domainDns and the non-container set. It keeps only the highest ones and loads each
			/// as a general top-level object. If every configured class is excluded, the criteria
			/// stay unrestricted and no search runs, so nothing is added.
			/// </summary>
			private void AddDomainTopLevelContainers(IDirectoryObject domainDns, List<TopLevelDirectoryObject> result) {
				Adaxes.Directory.Criteria.Criteria criteria = new Adaxes.Directory.Criteria.Criteria();
				foreach (string oc in Owner.configUtils.GetContainerObjectTypes()) {
					if (StringComparer.OrdinalIgnoreCase.Equals(oc, "domainDns") || nonContainers.Contains(oc)) {
						continue;
					}
					criteria.AddType(oc);
				}

				if (criteria.HasNoRestriction()) {
					return;
				}

				// NOTE: aggregate by ObjectClasses, since crap like OrganizationalRole cannot contain privileged stuff
				var searcher = domainDns.FindChildObject(true);
				searcher.Criteria = criteria;
				searcher.PageSize = 500; // should not be too large as there will be unmanaged domains and trees

				TopDNs topDNs = new TopDNs();
				foreach (var obj in searcher.ExecuteAsSearchResults()) {
					string objectDN = obj.GetObjectDN();
					// Results with an empty DN are skipped, since they cannot be placed in the
					// hierarchy.
					if (!string.IsNullOrEmpty(objectDN)) {
						topDNs.AddDN(new DN(objectDN));
						}
					}

				foreach (DN dn in topDNs.GetResult()) {
					IDirectoryObject obj = Owner.objectProvider.GetObjectFast(new DNDirectoryObjectKey(dn));
					result.Add(new TopLevelDirectoryObjectGeneral(obj));
					}
				}
			}

		/// <summary>
		/// Keeps a list of DNs in which none is equal to, or a descendant of, another. AddDN drops
		/// a DN that is already covered and evicts entries it covers. For example, adding
		/// OU=B,OU=A,DC=x, then OU=A,DC=x, then OU=C,OU=A,DC=x leaves only OU=A,DC=x.
		/// </summary>
		private class TopDNs {
			private readonly List<DN> topDNs = new List<DN>();

			public void AddDN(DN dn) {
				// Walks backwards so RemoveAt only shifts entries already checked.
				for (int i = topDNs.Count - 1; i >= 0; i--) {
					DN existing = topDNs[i];
					if (dn.IsDescendantOf(existing) || dn.Equals(existing)) {
						// dn is a nested entry
						return;
					}
					if (existing.IsDescendantOf(dn)) {
						// dn is above an existing entry
						topDNs.RemoveAt(i);
						continue;
					}
				}

				topDNs.Add(dn);
			}

			/// <summary>
			/// Returns the live internal list, not a copy.
			/// </summary>
			public IList<DN> GetResult() {
				return topDNs;
			}
		}
	}
}
