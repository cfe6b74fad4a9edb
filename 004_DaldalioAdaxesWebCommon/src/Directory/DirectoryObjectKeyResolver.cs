/*
 * Maps a list of directory object keys to found directory objects by running LDAP searches that OR
 * together conditions for every still-unresolved DN, GUID or SID key. The public methods build a
 * map with a null slot per distinct key and pick a search base: the domain naming context when
 * every key is a DN in one managed domain, otherwise all domains followed by the configuration
 * root for leftovers. They run the searches, match found objects back to keys and strip helper
 * properties. Keys still null at the end were either not found or are of a kind the filter has no
 * condition for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Ldap;
using Task = System.Threading.Tasks.Task;


namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Resolves specified directory object keys to objects.
	/// </summary>
	public sealed class DirectoryObjectKeyResolver : IDirectoryObjectKeyResolver
	{
		private IAdmObjectProvider admObjectProvider;
		private IManagedDomainsUtils managedDomainsUtils;

		/// <summary>
		/// DirectoryObjectKeyResolver constructor.
		/// </summary>
		/// <param name="admObjectProvider">ADM object provider.</param>
		/// <param name="managedDomainsUtils">Managed domains utils.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="admObjectProvider"/> is null or
		/// <paramref name="managedDomainsUtils"/> is null.
		/// </exception>
		public DirectoryObjectKeyResolver(IAdmObjectProvider admObjectProvider, IManagedDomainsUtils managedDomainsUtils)
		{
			if (admObjectProvider == null)
				throw new ArgumentNullException("admObjectProvider");
			this.admObjectProvider = admObjectProvider;
			if (managedDomainsUtils == null)
				throw new ArgumentNullException("managedDomainsUtils");
			this.managedDomainsUtils = managedDomainsUtils;
		}

		/// <summary>
		/// <see cref="IDirectoryObjectKeyResolver.ResolveObjectKeys"/>
		/// </summary>
		public IDictionary<DirectoryObjectKey, DirectoryObject> ResolveObjectKeys(IList<DirectoryObjectKey> keys, CreateDirectoryObjectParameters createObjectParams)
		{
			if (keys == null)
				throw new ArgumentNullException("keys");
			if (createObjectParams == null)
				throw new ArgumentNullException("createObjectParams");

			HashSet<string> propertiesToRemoveFromResult = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			// The map's null values mark unresolved keys, and every later step reads and fills
			// this one map in place; building it may also add objectSid to
			// createObjectParams.PropertiesToCopy.
			IDictionary<DirectoryObjectKey, DirectoryObject> result = BuildInitialMap(keys, createObjectParams, propertiesToRemoveFromResult);

			DirectoryObjectKey possibleSearchRoot = GetPossibleSearchRoot(result);

			if (possibleSearchRoot != null)
			{
				// Keys are located in the same domain.
				ResolveObjectKeys(possibleSearchRoot, result, createObjectParams);
			}
			else
			{             
				// Search in all domains in order to resolve objects having keys not from the same domain.
				ResolveObjectKeys(null, result, createObjectParams);
				// Search in ADAM for key that haven't been resolved. (Example User adamDN)
				if (result.Any(x => x.Value == null))
				{
					// Only keys the all-domains search left null reach this pass, because
					// BuildSearchFilter skips entries that already hold an object.
					DirectoryObjectKey configurationRootKey = new DNDirectoryObjectKey(admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
					ResolveObjectKeys(configurationRootKey, result, createObjectParams);
				}
			}

			// Must run after every search pass, since AddDirectoryObjectsToMap needs objectSid to
			// match SID keys in each pass.
			RemovePropertiesFromMap(result, propertiesToRemoveFromResult);

			return result;
		}

		/// <summary>
		/// <see cref="IDirectoryObjectKeyResolver.ResolveObjectKeysAsync"/>
		/// </summary>
		public async Task<IDictionary<DirectoryObjectKey, DirectoryObject>> ResolveObjectKeysAsync(IList<DirectoryObjectKey> keys, CreateDirectoryObjectParameters createObjectParams)
		{
			if (keys == null)
				throw new ArgumentNullException("keys");
			if (createObjectParams == null)
				throw new ArgumentNullException("createObjectParams");

			HashSet<string> propertiesToRemoveFromResult = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			IDictionary<DirectoryObjectKey, DirectoryObject> result = BuildInitialMap(keys, createObjectParams, propertiesToRemoveFromResult);

			DirectoryObjectKey posibleSearchRoot = GetPossibleSearchRoot(result);

			if (posibleSearchRoot != null)
			{
				// Keys are located in the same domain.
				await ResolveObjectKeysAsync(posibleSearchRoot, result, createObjectParams);
			}
			else
			{
				// Search in all domains in order to resolve objects having keys not from the same domain.
				await ResolveObjectKeysAsync(null, result, createObjectParams);
				// Search in ADAM for key that haven't been resolved. (Example User adamDN)
				if (result.Any(x => x.Value == null))
				{
					DirectoryObjectKey configurationRootKey = new DNDirectoryObjectKey(admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
					// Same configuration-root fallback as the synchronous path, awaited.
					await ResolveObjectKeysAsync(configurationRootKey, result, createObjectParams);
				}
			}
			RemovePropertiesFromMap(result, propertiesToRemoveFromResult);

			return result;
		}
		private static IDictionary<DirectoryObjectKey, DirectoryObject> BuildInitialMap(IList<DirectoryObjectKey> keys, CreateDirectoryObjectParameters createObjectParams, HashSet<string> propertiesToRemoveFromResult)
		{
			// Null keys and duplicates (by the keys' Equals) are dropped, so the map may have
			// fewer entries than the list; an empty list gives an empty map, and then no search
			// ever runs.
			IDictionary<DirectoryObjectKey, DirectoryObject> result = new Dictionary<DirectoryObjectKey, DirectoryObject>(keys.Count);
			foreach (var key in keys)
			{
				if (key != null && !result.ContainsKey(key))
				{
					if (key is SidDirectoryObjectKey)
					{
						// objectSid is needed to match results back to SID keys; it is queued for
						// removal only when this Add newly inserted it, so properties the caller
						// asked for are kept.
						if (createObjectParams.PropertiesToCopy.Add("objectSid"))
							propertiesToRemoveFromResult.Add("objectSid");
					}
					result.Add(key, null);
				}
			}
			return result;
		}
		private DirectoryObjectKey GetPossibleSearchRoot(IDictionary<DirectoryObjectKey, DirectoryObject> map)
		{            
			// Returns a base only when every key is a DN key and all DNs share one domain name,
			// compared ignoring case; an empty map also returns null because commonDomainName is
			// never set.
			var managedDomains = managedDomainsUtils.GetAllDomains(true);
			string commonDomainName = null;
			foreach (var kv in map)
			{
				var dnKey = kv.Key as DNDirectoryObjectKey;
				// If one of keys has no dn info, search in the whole tree.
				if (dnKey == null)
				{
					return null;
				}
				string keyDomainName = Transform.ExtractDomainNameFromDN(dnKey.DN);
				if (commonDomainName == null)
				{
					commonDomainName = keyDomainName;
				}
				else if (!StringComparer.OrdinalIgnoreCase.Equals(commonDomainName, keyDomainName))
				{
					// Keys from different domains: no single base, so all domains are searched.
					commonDomainName = null;
					break;
				}
			}
			if (commonDomainName == null)
			{
				return null;
			}
			// An empty extracted domain name sends the search to the configuration root instead of
			// a domain.
			if (string.IsNullOrEmpty(commonDomainName))
			{
				return new DNDirectoryObjectKey(admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
			}
			var domain = managedDomains.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(commonDomainName, x.Name));
			// A domain name not among the managed domains also leads to searching all domains.
			if (domain == null)
				return null;
			return new DNDirectoryObjectKey(domain.DefaultNamingContext);
		}
		private void ResolveObjectKeys(DirectoryObjectKey baseObjectKey, IDictionary<DirectoryObjectKey, DirectoryObject> map, CreateDirectoryObjectParameters createObjectParams)
		{
			bool doesNotResolvedObjectExist;
			// The filter covers only keys still mapped to null; if none of those is a DN, GUID or
			// SID key, no search runs. For example, a map holding only a well-known object key
			// returns here on every pass, and that key stays null.
			string filter = BuildSearchFilter(map, out doesNotResolvedObjectExist);
			if (!doesNotResolvedObjectExist)
			{
				return;
			}

			IDirectorySearcher searcher;
			if (baseObjectKey == null)
			{
				// Without a base the search spans every domain through the backend root DSE;
				// otherwise it runs beneath the base object.
				searcher = ((IAdmRootDseWrapper)admObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse)).FindInAllDomains();
			}
			else
			{
				searcher = admObjectProvider.GetObject(baseObjectKey).FindChildObject(true);
			}
			searcher.SearchFilter = filter;
			searcher.PageSize = 500;
			searcher.CreateObjectParameters = createObjectParams;
			DirectoryObject[] directoryObjects;
			// GetAll reads the results before the iterator is disposed at the end of the using
			// block.
			using (var iterator = searcher.Execute())
			{
				directoryObjects = iterator.GetAll();
			}
			// Found objects fill the matching slots; results that match no key are ignored.
			AddDirectoryObjectsToMap(map, directoryObjects);
		}
		private async Task ResolveObjectKeysAsync(DirectoryObjectKey baseObjectKey, IDictionary<DirectoryObjectKey, DirectoryObject> map, CreateDirectoryObjectParameters createObjectParams)
		{
			bool doesNotResolvedObjectExist;
			string filter = BuildSearchFilter(map, out doesNotResolvedObjectExist);
			if (!doesNotResolvedObjectExist)
			{
				return;
			}

			IDirectorySearcher searcher;
			if (baseObjectKey == null)
			{
				searcher = ((IAdmRootDseWrapper)await admObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse))
					.FindInAllDomains();
			}
			else
			{
				searcher = (await admObjectProvider.GetObjectAsync(baseObjectKey)).FindChildObject(true);
			}
			searcher.SearchFilter = filter;
			searcher.PageSize = 500;
			searcher.CreateObjectParameters = createObjectParams;
			DirectoryObject[] directoryObjects;
			using (var iterator = searcher.Execute())
			{
				directoryObjects = await iterator.GetAllAsync();
			}
			AddDirectoryObjectsToMap(map, directoryObjects);
		}
		private static void RemovePropertiesFromMap(IDictionary<DirectoryObjectKey, DirectoryObject> map, HashSet<string> propertiesToRemoveFromResult)
		{
			// Only resolved entries are touched, and only properties this resolver added itself
			// are removed.
			if (propertiesToRemoveFromResult.Count > 0)
			{
				foreach (var directoryObject in map)
				{
					if (directoryObject.Value != null)
					{
						foreach (string propToRemove in propertiesToRemoveFromResult)
							directoryObject.Value.Properties.Remove(propToRemove);
					}
				}
			}
		}

		private static string BuildSearchFilter(IDictionary<DirectoryObjectKey, DirectoryObject> map, out bool doesNotResolvedObjectExist)
		{
			doesNotResolvedObjectExist = false;
			StringBuilder filterBuilder = new StringBuilder();
			// Builds one OR filter; for example an unresolved DN key plus a SID key give "(|" + DN
			// condition + "(&" + SID condition + "(!" + foreignSecurityPrincipal type condition +
			// "))" + ")".
			filterBuilder.Append("(|");
			foreach (var component in map)
			{
				if (component.Value == null)
				{
					DNDirectoryObjectKey dnKey = component.Key as DNDirectoryObjectKey;
					if (dnKey != null)
					{
						filterBuilder.Append(FilterBuilder.Create("distinguishedName", dnKey.DN.ToString()));
						doesNotResolvedObjectExist = true;
						continue;
					}
					GuidDirectoryObjectKey guidKey = component.Key as GuidDirectoryObjectKey;
					if (guidKey != null)
					{
						filterBuilder.Append(FilterBuilder.Create("objectGuid", guidKey.ObjectGuid));
						doesNotResolvedObjectExist = true;
						continue;
					}
					SidDirectoryObjectKey sidKey = component.Key as SidDirectoryObjectKey;
					if (sidKey != null)
					{
						// The SID condition excludes foreignSecurityPrincipal objects, so such
						// objects carrying the same SID are not matched.
						filterBuilder.Append("(&");
						filterBuilder.Append(FilterBuilder.Create("objectSid", sidKey.ObjectSid));
						filterBuilder.Append("(!");
						filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter("foreignSecurityPrincipal"));
						filterBuilder.Append(")");
						filterBuilder.Append(")");
						doesNotResolvedObjectExist = true;
					}
				}
			}
			// With no unresolved keys this yields "(|)", which is never searched because the out
			// flag stays false.
			filterBuilder.Append(")");
			return filterBuilder.ToString();
		}
		private static void AddDirectoryObjectsToMap(IDictionary<DirectoryObjectKey, DirectoryObject> map, DirectoryObject[] directoryObjects)
		{
			foreach (var directoryObject in directoryObjects)
			{
				// Each result is turned into DN, GUID and SID keys and looked up through the keys'
				// Equals and GetHashCode, so one object can fill several entries, e.g. when both
				// its DN and its GUID were requested.
				DNDirectoryObjectKey dnKey = new DNDirectoryObjectKey(directoryObject.DN);
				if (map.ContainsKey(dnKey))
				{
					map[dnKey] = directoryObject;
				}
				GuidDirectoryObjectKey guidKey = new GuidDirectoryObjectKey(directoryObject.Guid);
				if (map.ContainsKey(guidKey))
				{
					map[guidKey] = directoryObject;
				}
				string sidString;
				// objectSid is read as a string; it is present when a SID key made BuildInitialMap
				// request it, or when the caller asked for it.
				if (directoryObject.Properties.TryGetFirstValue("objectSid", out sidString))
				{
					SidDirectoryObjectKey sidKey = new SidDirectoryObjectKey(new Adsi.Sid(sidString));
					if (map.ContainsKey(sidKey))
					{
						map[sidKey] = directoryObject;
					}
				}
			}
		}
	}
}
