/*
 * Converts distinguished names between a public form, which ends with azureADDomainSuffix, and an
 * internal form, which ends with store.ManagedDomainDN, rewriting the |ID: GUID marker in RDNs to
 * or from \0ADEL: and \0AUID:. Internal-to-public results are cached in internal2PublicDNs.
 * Callers can queue DNs with AddInternalDNToResolve and resolve them as one batch with
 * EnsureInternalDNsResolved, while FromInternalDN reads the cache and resolves a single DN on a
 * miss. Batch resolution tries deleted-object DNs first, then objects mapped back to on-premises
 * domains, then a plain suffix swap. ToInternalDN goes the other way and also accepts <GUID=...>
 * and <SID=...> forms and DNs of other managed domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	internal class AzureADDNConvert
	{
		/// <summary>
		/// The suffix is the parent of the domain's naming context DN. That DN comes from
		/// DefaultNamingContext, or is built from the domain name when DefaultNamingContext is
		/// null. The conversions below swap this suffix with store.ManagedDomainDN.
		/// </summary>
		public AzureADDNConvert(AzureADObjectBackendStore store)
		{
			this.store = store;

			var domainDN = store.ManagedDomain.DefaultNamingContext == null
				? new DN(Transform.CreateDefaultNamingContext(store.ManagedDomain.Name))
				: new DN(store.ManagedDomain.DefaultNamingContext);

			azureADDomainSuffix = domainDN.Parent.ToString();
		}

		/// <summary>
		/// Queues the DN with a null value, which marks it pending. A DN already present, whether
		/// pending or resolved, is left unchanged, so a resolved entry is not recomputed until
		/// ClearResolvedInternalDNsCache.
		/// </summary>
		public void AddInternalDNToResolve(string dn)
		{
			if (internal2PublicDNs.ContainsKey(dn))
			{
				return;
			}

			internal2PublicDNs.Add(dn, null);
		}

		public void ClearResolvedInternalDNsCache()
		{
			internal2PublicDNs.Clear();
		}

		/// <summary>
		/// Collects only the pending entries and resolves them in one ResolveInternalDNs call, so
		/// the directory searches run once per batch rather than once per DN. Does nothing when no
		/// entry is pending.
		/// </summary>
		public void EnsureInternalDNsResolved()
		{
			List<string> internalDNs = new(internal2PublicDNs.Count);

			foreach (var kv in internal2PublicDNs)
			{
				if (kv.Value == null)
				{
					internalDNs.Add(kv.Key);
				}
			}

			if (internalDNs.Count == 0)
			{
				return;
			}

			ResolveInternalDNs(internalDNs);
		}

		/// <summary>
		/// Returns null when the DN resolves to the empty-string marker, or to a deleted-object DN
		/// while returnDeletedObjectDN is false. On a miss, including a pending entry, the DN is
		/// resolved alone and cached, and the cache is read again. The local fallback writes every
		/// DN left over, so the second read finds an entry.
		/// </summary>
		public string FromInternalDN(string dn, bool returnDeletedObjectDN = false)
		{
			if (TryResolveInternalDNFromCache(dn, returnDeletedObjectDN, out string resolvedDN))
			{
				return resolvedDN;
			}

			ResolveInternalDNs([dn]);

			return TryResolveInternalDNFromCache(dn, returnDeletedObjectDN, out resolvedDN)
				? resolvedDN
				: null;
		}

		/// <summary>
		/// Strips a trailing |ID: marker followed by 32 hex characters, so "Bob|ID:" plus 32 hex
		/// digits becomes "Bob". The value comes back unchanged when it is null or empty, or no
		/// longer than the 36-character suffix, so something must precede the marker. It also comes
		/// back unchanged when the marker or any hex character is missing.
		/// </summary>
		public static string FromInternalRdnValue(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			int expectedLength = "|ID:".Length + guidStringLength;

			if (value.Length <= expectedLength)
			{
				return value;
			}

			int startIndex = value.Length - expectedLength;

			// The count argument limits the match to exactly startIndex, so a marker elsewhere in
			// the value is ignored.
			if (value.IndexOf("|ID:", startIndex, "|ID:".Length, StringComparison.Ordinal) != startIndex)
			{
				return value;
			}

			for (int i = 0; i < guidStringLength; ++i)
			{
				int pos = startIndex + "|ID:".Length + i;

				if (!IsGuidChar(value[pos]))
				{
					return value;
				}
			}

			return value[..startIndex];
		}

		/// <summary>
		/// Returns null when an object outside the Azure AD suffix cannot be mapped to a synced
		/// object.
		/// </summary>
		public string ToInternalDN(string dn)
		{
			// GUID and SID bind forms are first looked up among the store's synced objects, then
			// treated as the identity of an on-premises object.
			if (dn.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase))
			{
				var adsPath = new AdsPath(null, dn);
				var syncedObject = store.GetSyncedObject(adsPath.Guid);

				return syncedObject != null
					? syncedObject.ObjectInfo.Path.DN
					: ConvertAnotherDomainGuidToInternalDN(adsPath.Guid);
			}

			if (dn.StartsWith("<SID=", StringComparison.OrdinalIgnoreCase))
			{
				var adsPath = new AdsPath(null, dn);
				var syncedObject = store.GetSyncedObject(adsPath.Sid);

				return syncedObject != null
					? syncedObject.ObjectInfo.Path.DN
					: ConvertAnotherDomainSidToInternalDN(adsPath.Sid);
			}

			// Normalization is tried only when the raw string lacks the suffix; a DN that still
			// lacks it after normalization belongs to another domain.
			if (!dn.EndsWith(azureADDomainSuffix, StringComparison.OrdinalIgnoreCase))
			{
				dn = DN.Normalize(dn);

				if (!dn.EndsWith(azureADDomainSuffix, StringComparison.OrdinalIgnoreCase))
				{
					return ConvertAnotherDomainDNToInternalDN(dn);
				}
			}

			// The EndsWith checks above guarantee the suffix sits at the end of dn, so cutting
			// that many characters from the end removes exactly the suffix.
			var buffer = new StringBuilder(dn);
			buffer.Remove(dn.Length - azureADDomainSuffix.Length, azureADDomainSuffix.Length);
			buffer.Append(store.ManagedDomainDN);

			// A \0ADEL: marker followed by a GUID and a comma is turned back into |ID:, which
			// reverses ResolveInternalDNsAsDeletedObjects.
			int deletePos = FindIndexOfGuidSuffix(buffer, "\\0ADEL:");

			if (deletePos >= 0)
			{
				buffer.Replace("\\0ADEL:", "|ID:", deletePos, "\\0ADEL:".Length);
				return buffer.ToString();
			}

			// Only cn= RDNs carry the \0AUID: form, mirroring ResolveInternalDNsAsLocal.
			if (dn.StartsWith("cn=", StringComparison.OrdinalIgnoreCase))
			{
				int uniquePos = FindIndexOfGuidSuffix(buffer, "\\0AUID:");

				// Without a marker, the internal object may still be stored with a |ID: suffix on
				// its cn. The parent container is therefore searched one level deep for a cn that
				// starts with the leaf value plus |ID:.
				if (uniquePos < 0)
				{
					var singleComparisonDN = buffer.ToString();
					var rdn = new DN(singleComparisonDN);

					// The Deleted Objects container itself is returned without a search.
					if (rdn.Leaf.Equals(new Rdn("cn=Deleted Objects")))
					{
						return buffer.ToString();
					}

					var criteria =
						new Criteria.Criteria().AddType("*",
							new SimpleCriteriaItem
								{Property = "cn", Operator = "startsWith", Values = {rdn.Leaf.Value + "|ID:"}});

					var searcher = DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, rdn.Parent.ToString()))
						.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
						.Criteria(criteria)
						.DoNotLoadProperties()
						.Build();

					List<string> resultDNs = [];

					foreach (var r in searcher)
					{
						resultDNs.Add(r.AdsPath.DN);
					}

					if (resultDNs.Count == 0)
					{
						return singleComparisonDN;
					}

					// When several internal objects share the name, the ordinally smallest DN is
					// taken so repeated calls give the same answer. When none match, the DN is
					// used as it stands.
					resultDNs.Sort(StringComparer.Ordinal);

					return resultDNs[0];
				}

				// Overwrites the first four characters of \0AUID: with |ID: and removes the
				// remaining three. For example, cn=Bob\0AUID:<32 hex>,... becomes cn=Bob|ID:<32
				// hex>,...
				for (int i = 0; i < "|ID:".Length; ++i)
				{
					buffer[uniquePos + i] = "|ID:"[i];
				}

				buffer.Remove(uniquePos + "|ID:".Length, "\\0AUID:".Length - "|ID:".Length);
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Returns null when the path's server is not the managed domain name, when the path type
		/// is not handled, or when ToInternalDN cannot map the DN. Results are built on the backend
		/// server.
		/// </summary>
		public AdsPath ToInternalAdsPath(AdsPath adsPath)
		{
			if (!StringComparer.OrdinalIgnoreCase.Equals(adsPath.Server, store.ManagedDomain.Name))
			{
				return null;
			}

			if (adsPath.PathType == AdsPathType.ServerRoot)
			{
				return new AdsPath(BackendInfo.Instance.Server, store.DomainDnsDN);
			}

			if (adsPath.PathType == AdsPathType.DN)
			{
				string dn = ToInternalDN(adsPath.DN);
				return dn == null ? null : new AdsPath(BackendInfo.Instance.Server, dn);
			}

			// Well-known-GUID paths pass the whole Path string to ToInternalDN instead of DN.
			if (adsPath.PathType == AdsPathType.WellKnownGuid || adsPath.PathType == AdsPathType.DN)
			{
				string dn = ToInternalDN(adsPath.Path);
				return dn == null ? null : new AdsPath("Adaxes", BackendInfo.Instance.Server, dn);
			}

			return null;
		}

		/// <summary>
		/// The order matters: ResolveInternalDNsAsLocal writes an entry for every DN it is given.
		/// DNs already resolved by the earlier, more specific steps are therefore removed from the
		/// list first, so their results are not overwritten.
		/// </summary>
		private void ResolveInternalDNs(List<string> internalDNs)
		{
			if (ResolveInternalDNsAsDeletedObjects(internalDNs))
			{
				RemoveResolvedInternalDNs(internalDNs);

				if (internalDNs.Count == 0)
				{
					return;
				}
			}

			if (ResolveInternalDNsInOnPremiseDomains(internalDNs))
			{
				RemoveResolvedInternalDNs(internalDNs);

				if (internalDNs.Count == 0)
				{
					return;
				}
			}

			ResolveInternalDNsAsLocal(internalDNs);
		}

		/// <summary>
		/// A DN recognised as a deleted-object DN is cached as the empty string, which
		/// FromInternalDN reports as null. A DN under the deleted objects container gets the suffix
		/// swap, with |ID: turned into \0ADEL:. When both tests hold, this later write wins.
		/// </summary>
		private bool ResolveInternalDNsAsDeletedObjects(IList<string> internalDNs)
		{
			bool hasResolved = false;

			foreach (string internalDN in internalDNs)
			{
				if (DeletedObjectsHelper.IsDeletedObjectDN(internalDN))
				{
					internal2PublicDNs[internalDN] = string.Empty;
					hasResolved = true;
				}

				if (internalDN.EndsWith(store.DeletedObjectsContainerDN, StringComparison.OrdinalIgnoreCase))
				{
					var builder = new StringBuilder(internalDN);
					builder.Remove(internalDN.Length - store.ManagedDomainDN.Length, store.ManagedDomainDN.Length);
					builder.Append(azureADDomainSuffix);

					int guidPos = FindIndexOfGuidSuffix(builder, "|ID:");

					if (guidPos >= 0)
					{
						builder.Replace("|ID:", "\\0ADEL:", guidPos, "|ID:".Length);
					}

					internal2PublicDNs[internalDN] = builder.ToString();
					hasResolved = true;
				}
			}

			return hasResolved;
		}

		/// <summary>
		/// Applies only when the managed domain lists domains to hide synced objects from. One
		/// search finds batch DNs whose onPremisesDomainName is in that list. Each match with an
		/// operating managed domain and an onPremisesObjectGuid is grouped by forest. Each forest
		/// is then queried by GUID, and a found object's on-premises DN becomes the cached public
		/// DN.
		/// </summary>
		private bool ResolveInternalDNsInOnPremiseDomains(IList<string> internalDNs)
		{
			if (store.ManagedDomain.DomainsToHideSyncedObjectsFrom.IsNullOrEmpty())
			{
				return false;
			}

			var criteriaItem = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					SimpleCriteriaItem.CombineWithOr("distinguishedName", internalDNs),
					SimpleCriteriaItem.CombineWithOr("onPremisesDomainName", store.ManagedDomain.DomainsToHideSyncedObjectsFrom)
				}
			};

			var searcher = DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, store.DomainDnsDN))
				.Criteria(new Criteria.Criteria().AddType("*", criteriaItem))
				.PropertiesToLoad("onPremisesDomainName", "onPremisesObjectGuid")
				.Build();

			Dictionary<Guid, string> unresolvedGuidToDN = null;
			Dictionary<string, List<Guid>> onPremiseForestToGuid = null;

			foreach (var result in searcher)
			{
				string onPremiseDomainName = result.GetValue<string>("onPremisesDomainName");

				if (string.IsNullOrEmpty(onPremiseDomainName) ||
					!ManagedDomainServices.TryGetManagedDomain(onPremiseDomainName, out var managedDomain) ||
					!managedDomain.Status.IsOperating)
				{
					continue;
				}

				var onPremiseGuid = result.GetGuidValue("onPremisesObjectGuid");

				if (onPremiseGuid == null)
				{
					continue;
				}

				// Both dictionaries are created together, so the null check on
				// onPremiseForestToGuid below also covers unresolvedGuidToDN.
				onPremiseForestToGuid ??= new Dictionary<string, List<Guid>>(StringComparer.OrdinalIgnoreCase);
				unresolvedGuidToDN ??= [];

				unresolvedGuidToDN[onPremiseGuid.Value] = result.AdsPath.DN;

				if (!onPremiseForestToGuid.TryGetValue(managedDomain.ForestName, out var guidList))
				{
					guidList = new List<Guid>();
					onPremiseForestToGuid.Add(managedDomain.ForestName, guidList);
				}

				guidList.Add(onPremiseGuid.Value);
			}

			if (onPremiseForestToGuid == null)
			{
				return false;
			}

			var hasResolve = false;

			foreach (var pair in onPremiseForestToGuid)
			{
				if (!ManagedDomainServices.TryGetManagedForest(pair.Key, out var forest))
				{
					continue;
				}

				var guidByDNResult =
					DirectoryConnectorProvider.Instance
						.OnPremiseConnector
						.Queries
						.FindObjects(forest,
									 Criteria.Criteria.Create(pair.Value, "*"),
									 false,
									 new[] { "objectGuid" });

				foreach (var result in guidByDNResult)
				{
					var objectGuid = result.GetObjectGuid();

					if (objectGuid == null || !unresolvedGuidToDN.TryGetValue(objectGuid.Value, out var internalDNToResolve))
					{
						continue;
					}

					// Matched GUIDs are removed, so what remains afterwards are synced objects
					// whose on-premises object was not found.
					unresolvedGuidToDN.Remove(objectGuid.Value);

					internal2PublicDNs[internalDNToResolve] = result.AdsPath.DN;

					hasResolve = true;
				}
			}

			// For those leftovers, a background task clears onPremisesObjectGuid on the internal
			// objects without being awaited. Their DNs stay pending and fall through to the local
			// suffix swap.
			if (unresolvedGuidToDN.Count != 0)
			{
				var resetTask = new ResetOnPremisesObjectGuidTask(unresolvedGuidToDN.Values);
				TaskManager.Instance.ExecuteTaskAsync(resetTask);
			}

			return hasResolve;
		}

		/// <summary>
		/// Assumes each DN ends with store.ManagedDomainDN, because that many characters are cut
		/// from the end without a check. For cn= RDNs a |ID: GUID marker becomes \0AUID:, so
		/// cn=Bob|ID:&lt;32 hex&gt;,&lt;managed DN&gt; becomes cn=Bob\0AUID:&lt;32
		/// hex&gt;,&lt;suffix&gt;.
		/// </summary>
		private void ResolveInternalDNsAsLocal(IList<string> internalDNs)
		{
			foreach (string internalDN in internalDNs)
			{
				var builder = new StringBuilder(internalDN);
				builder.Remove(internalDN.Length - store.ManagedDomainDN.Length, store.ManagedDomainDN.Length);
				builder.Append(azureADDomainSuffix);

				if (internalDN.StartsWith("cn=", StringComparison.OrdinalIgnoreCase))
				{
					int uniquePos = FindIndexOfGuidSuffix(builder, "|ID:");

					if (uniquePos >= 0)
					{
						builder.Replace("|ID:", "\\0AUID:", uniquePos, "|ID:".Length);
					}
				}

				internal2PublicDNs[internalDN] = builder.ToString();
			}
		}

		/// <summary>
		/// Removes DNs that are already resolved or have no cache entry, leaving only those still
		/// pending.
		/// </summary>
		private void RemoveResolvedInternalDNs(List<string> internalDNs)
		{
			internalDNs.RemoveAll(internalDN =>
			{
				string publicDN;

				return !internal2PublicDNs.TryGetValue(internalDN, out publicDN)
						|| publicDN != null;
			});
		}

		/// <summary>
		/// Returns false when the DN is absent or still pending (null). A resolved empty string
		/// returns true with a null result, and so does a deleted-object DN when
		/// returnDeletedObjectDN is false. In both cases the caller does not resolve the DN again.
		/// </summary>
		private bool TryResolveInternalDNFromCache(string internalDN, bool returnDeletedObjectDN, out string result)
		{
			if (!internal2PublicDNs.TryGetValue(internalDN, out result))
			{
				return false;
			}

			if (result == null)
			{
				return false;
			}

			if (result.Length == 0)
			{
				result = null;
			}
			else if (DeletedObjectsHelper.IsDeletedObjectDN(result) && !returnDeletedObjectDN)
			{
				result = null;
			}

			return true;
		}

		/// <summary>
		/// Maps a DN only when its domain is a managed, operating on-premises domain. The
		/// objectGuid from the first search result is then matched to a synced object; every other
		/// case returns null.
		/// </summary>
		private string ConvertAnotherDomainDNToInternalDN(string dn)
		{
			string domainName = AdsiHelper.GetObjectDomain(new DN(dn));

			if (string.IsNullOrEmpty(domainName))
			{
				return null;
			}

			if (!ManagedDomainServices.TryGetManagedDomain(domainName, out var managedDomain) ||
				!managedDomain.Status.IsOperating)
			{
				return null;
			}

			if (managedDomain.DirectoryType != DirectoryType.OnPremise)
			{
				return null;
			}

			var searcher = DirectorySearcherBuilder.Default(new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
				.Criteria(Criteria.Criteria.Create("distinguishedName", new[] {dn}, "*"))
				.PropertiesToLoad("objectGuid")
				.Build();

			var results = searcher.ToArray();

			if (results.Length == 0)
			{
				return null;
			}

			var objectGuid = results[0].GetObjectGuid();

			return objectGuid == null
				? null
				: ConvertAnotherDomainGuidToInternalDN(objectGuid.Value);
		}

		/// <summary>
		/// Looks the SID up across on-premises directories, then maps the objectGuid it finds
		/// through ConvertAnotherDomainGuidToInternalDN.
		/// </summary>
		private string ConvertAnotherDomainSidToInternalDN(Sid objectSid)
		{
			var adsResult = InterForestQueries.GetObjectBySid(objectSid,
											new[] {"objectGuid"},
											DirectoryTypes.OnPremise,
											false,
											true);
			if (adsResult == null)
			{
				return null;
			}

			var guid = adsResult.GetObjectGuid();

			return guid == null
				? null
				: ConvertAnotherDomainGuidToInternalDN(guid.Value);
		}

		/// <summary>
		/// Returns the synced object's DN only when that object carries onPremisesDomainName;
		/// otherwise returns null.
		/// </summary>
		private string ConvertAnotherDomainGuidToInternalDN(Guid objectGuid)
		{
			IAdmObject syncedObject = store.GetSyncedObjectForOnPremiseObject(objectGuid);

			if (syncedObject == null)
			{
				return null;
			}

			string onPremiseDomainName =
				AdsiHelper.GetAttributeValue<string>(syncedObject, "onPremisesDomainName", null, false);

			return onPremiseDomainName == null
				? null
				: syncedObject.ObjectInfo.DN.ToString();
		}

		/// <summary>
		/// Scans case-insensitively for separator followed by exactly 32 hex characters and a
		/// comma, and returns the separator's index or -1. For cn=Bob|ID:&lt;32 hex&gt;,DC=... with
		/// separator |ID:, it returns 6. The required comma confines matches to an RDN that has a
		/// parent, and endIndex keeps every read inside the buffer.
		/// </summary>
		private static int FindIndexOfGuidSuffix(StringBuilder sb, string separator)
		{
			// Length of the guid string: 32
			int endIndex = sb.Length - separator.Length - guidStringLength - 1;

			for (int startIndex = 0; startIndex < endIndex; ++startIndex)
			{
				if (char.ToUpperInvariant(sb[startIndex]) != char.ToUpperInvariant(separator[0]))
				{
					continue;
				}

				// Check if separator at current position
				bool matched = true;
				int i = 1;

				for (; i < separator.Length; ++i)
				{
					if (char.ToUpperInvariant(sb[startIndex + i]) != char.ToUpperInvariant(separator[i]))
					{
						matched = false;
						break;
					}
				}

				if (!matched)
				{
					continue;
				}

				// Check guid
				for (int j = 0; j < guidStringLength; ++j)
				{
					// i continues from the end of the separator, so after this loop it points at
					// the character that follows the GUID.
					if (!IsGuidChar(sb[startIndex + i]))
					{
						matched = false;
						break;
					}

					++i;
				}

				// Check part after guid
				if (matched && sb[startIndex + i] == ',')
				{
					return startIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// Accepts digits and hex letters in either case but no hyphens, which fits the
		/// 32-character GUID form checked above.
		/// </summary>
		private static bool IsGuidChar(char c)
		{
			return char.IsDigit(c) || c is 'A' or 'a' or 'B' or 'b' or 'C' or 'c' or 'D' or 'd' or 'E' or 'e' or 'F' or 'f';
		}

		/// <summary>
		/// Runs on the thread pool, binds all the given internal objects and clears
		/// onPremisesObjectGuid on each, committing object by object. A COMException on one object
		/// is ignored, so the rest are still processed.
		/// </summary>
		private class ResetOnPremisesObjectGuidTask : Utils.Task
		{
			public ResetOnPremisesObjectGuidTask(ICollection<string> internalDNs)
			{
				objectPaths = new List<AdsPath>(internalDNs.Count);

				foreach (string internalDN in internalDNs)
				{
					objectPaths.Add(new AdsPath(BackendInfo.Instance.Server, internalDN));
				}
			}

			public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

			public override void Execute()
			{
				foreach (var admObject in AdmObjectBinder.BindToObjects(objectPaths, null, false, null))
				{
					try
					{
						((IADs)admObject).Put("onPremisesObjectGuid", null);
						((IADs)admObject).SetInfo();
					}
					catch (System.Runtime.InteropServices.COMException)
					{
					}
				}
			}

			private readonly IList<AdsPath> objectPaths;
		}

		private const int guidStringLength = 32;
		private readonly AzureADObjectBackendStore store;
		/// <summary>
		/// Keys are internal DNs compared case-insensitively. A null value means pending, an empty
		/// string means resolved with no public DN, and any other value is the public DN.
		/// </summary>
		private readonly Dictionary<string, string> internal2PublicDNs = new(StringComparer.OrdinalIgnoreCase);
		private readonly string azureADDomainSuffix;
	}
}
