/*
 * Turns a batch of strings into directory objects. Each string is classified as an Adaxes GUID,
 * SID or DN path, a plain DN, a UPN, a WinNT-style account name, or a free-form name. The filter
 * parts of all names are joined into one OR filter, so a single search covers the whole scope.
 * Each name then scans the returned objects for its own matches. Names left unmatched that carry a
 * key are looked up again by key, and those hits are marked out of scope. Results come back in
 * input order, one per name, holding either an object or only a display name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryObjectNameResolver : IDirectoryObjectNameResolver
	{
		/// <summary>
		/// Builds the single search that serves every name in a call.
		/// </summary>
		private IDirectorySearcherFactory searcherFactory;
		/// <summary>
		/// Used only for names the search did not match, looked up by GUID, SID or DN key.
		/// </summary>
		private IDirectoryObjectKeyResolver objectKeyResolver;
		/// <summary>
		/// Consulted only when a WinNT-style name needs its NetBIOS domain mapped to a managed
		/// domain's name.
		/// </summary>
		private IAdaxesService adaxesService;

		public DirectoryObjectNameResolver(IDirectorySearcherFactory searcherFactory,
			IDirectoryObjectKeyResolver objectKeyResolver, IAdaxesService adaxesService)
		{
			if (searcherFactory == null)
				throw new ArgumentNullException("searcherFactory");

			if (objectKeyResolver == null)
				throw new ArgumentNullException("objectKeyResolver");

			if (adaxesService == null)
				throw new ArgumentNullException("adaxesService");

			this.searcherFactory = searcherFactory;
			this.objectKeyResolver = objectKeyResolver;
			this.adaxesService = adaxesService;
		}

		/// <summary>
		/// Returns an array the same length as names, where index i always answers names[i]. Null
		/// and empty names are left out of the search and get a result holding the name itself.
		/// </summary>
		public async Task<ResolveDirectoryObjectNameResult[]> ResolveObjectNamesAsync(
			string[] names,
			DirectorySearchScope searchScope,
			CreateDirectoryObjectParameters createObjectParams)
		{
			if (names == null)
				throw new ArgumentNullException("names");

			if (searchScope == null)
				throw new ArgumentNullException("searchScope");

			if (createObjectParams == null)
				throw new ArgumentNullException("createObjectParams");

			if (names.Length == 0)
				return new ResolveDirectoryObjectNameResult[0];

			// The copy collects the extra properties the matchers read, so the caller's parameters
			// are not touched. The additions are removed again before results are returned.
			var createObjectParamsCopy = new CreateDirectoryObjectParameters(createObjectParams);

			// Slots stay null for null or empty names; later loops skip them and answer with the
			// raw name.
			var resolvingInfos = new ResolvingNameInfo[names.Length];

			StringBuilder filterBuilder = new StringBuilder();
			for (int i = 0; i < names.Length; ++i)
			{
				var name = names[i];
				if (string.IsNullOrEmpty(name))
					continue;

				var resolvingName = ResolvingName.Create(name, this);

				// The opening "(|" is written only on the first usable name, so a builder that is
				// still empty afterwards means no name was searchable.
				if (filterBuilder.Length == 0)
					filterBuilder.Append("(|");

				var resolvingInfo = new ResolvingNameInfo(resolvingName);
				resolvingInfos[i] = resolvingInfo;

				// For example, names "CN=Sales,DC=example,DC=com" and "Sales" give "(|", then a
				// distinguishedName term, then a nested "(|" of name, sAMAccountName and
				// displayName terms, and a closing ")".
				filterBuilder.Append(resolvingName.GetLdapFilterPart());

				// Without these properties the matchers could not read sAMAccountName,
				// userPrincipalName or objectSid on the results, and would report no match.
				resolvingName.AddRequiredProperties(createObjectParamsCopy.PropertiesToCopy);
			}

			// No name could be searched, so every entry gets a result with no object. The array
			// keeps its length so indexes still line up with the input.
			if (filterBuilder.Length == 0)
				return names.Select(n => new ResolveDirectoryObjectNameResult(n)).ToArray();

			filterBuilder.Append(")");

			IDirectorySearchResultIterator searchResult = searcherFactory
				.CreateSearcher(searchScope, createObjectParamsCopy, filterBuilder.ToString())
				.Execute();

			DirectoryObject[] directoryObjects;
			using (searchResult)
			{
				// All results are buffered before matching, because every name scans the full
				// list.
				directoryObjects = await searchResult.GetAllAsync();
			}

			// Every search result is tested against every name, so the cost grows with names times
			// results.
			foreach (ResolvingNameInfo resolvingInfo in resolvingInfos)
			{
				if (resolvingInfo == null)
					continue;

				foreach (DirectoryObject directoryObject in directoryObjects)
				{
					if (resolvingInfo.ResolvingName.IsMatched(directoryObject))
					{
						resolvingInfo.SetResolvedObject(directoryObject);
						// A unique name stops at its first hit. Others keep scanning so a second
						// hit is seen: if "Sales" matches two groups, the second call marks
						// duplicates and clears the object, and the loop then stops.
						if (resolvingInfo.ResolvingName.IsUnique || resolvingInfo.HasDuplicates)
							break;
					}
				}
			}

			// Only names that are still unresolved and have a key (GUID, SID or DN) get a second
			// lookup. Duplicate or unmatched UPN, account and free-form names have no key and stay
			// unresolved.
			List<DirectoryObjectKey> remainingResolvingKeys = new List<DirectoryObjectKey>();

			for (int i = 0; i < resolvingInfos.Length; ++i)
			{
				DirectoryObjectNameResolver.ResolvingNameInfo resolvingInfo = resolvingInfos[i];

				if (resolvingInfo == null
					|| resolvingInfo.ResolvedObject != null)
				{
					continue;
				}

				var key = resolvingInfo.ResolvingName.AsKey;
				if (key == null)
					continue;

				remainingResolvingKeys.Add(key);
			}

			IDictionary<DirectoryObjectKey, DirectoryObject> resolvedKeyedObjects = null;
			if (remainingResolvingKeys.Count != 0)
			{
				// The caller's original parameters are used, so objects found by key never carry
				// the matcher-only properties and need no stripping.
				resolvedKeyedObjects = await objectKeyResolver.ResolveObjectKeysAsync(
					remainingResolvingKeys, createObjectParams);
			}

			// Afterwards the copy holds only the properties added for matching; a property the
			// caller requested itself stays out of this set. These are removed from searched
			// objects below, so callers see only what they asked for.
			createObjectParamsCopy.PropertiesToCopy
				.ExceptWith(createObjectParams.PropertiesToCopy);

			var result = new ResolveDirectoryObjectNameResult[resolvingInfos.Length];
			for (int i = 0; i < resolvingInfos.Length; ++i)
			{
				ResolvingNameInfo resolvingInfo = resolvingInfos[i];
				ResolveDirectoryObjectNameResult curResult;

				if (resolvingInfo == null)
				{
					curResult = new ResolveDirectoryObjectNameResult(names[i]);
				}
				else if (resolvingInfo.ResolvedObject == null)
				{
					DirectoryObject directoryObject = null;

					var key = resolvingInfo.ResolvingName.AsKey;
					// A non-null key on an unresolved name was queued above, so the key lookup has
					// run by this point. The lookup relies on keys comparing by value, since AsKey
					// builds a new key on each call.
					if (key != null)
						resolvedKeyedObjects.TryGetValue(key, out directoryObject);

					if (directoryObject != null)
					{
						// True marks an object that the scoped search missed but the key lookup
						// found.
						curResult = new ResolveDirectoryObjectNameResult(directoryObject, true);
					}
					else
					{
						// Either nothing matched, or the name matched more than once. In both
						// cases the result holds only the name's readable form.
						curResult = new ResolveDirectoryObjectNameResult(
							resolvingInfo.ResolvingName.ToDisplayName());
					}
				}
				else
				{
					DirectoryObject directoryObject = resolvingInfo.ResolvedObject;
					foreach (string propertyName in createObjectParamsCopy.PropertiesToCopy)
					{
						directoryObject.Properties.Remove(propertyName);
					}

					curResult = new ResolveDirectoryObjectNameResult(directoryObject, false);
				}

				result[i] = curResult;
			}

			return result;
		}


		/// <summary>
		/// Tracks, per name, either the single matched object or the fact that more than one object
		/// matched.
		/// </summary>
		private class ResolvingNameInfo
		{
			ResolvingName resolvingName;
			bool hasDuplicates;
			DirectoryObject resolvedObject;

			public ResolvingNameInfo(ResolvingName resolvingName)
			{
				this.resolvingName = resolvingName;
			}

			public ResolvingName ResolvingName
			{
				get { return this.resolvingName; }
			}

			public DirectoryObject ResolvedObject
			{
				get { return this.resolvedObject; }
			}

			/// <summary>
			/// The first call stores the object. A second call clears it and marks duplicates, and
			/// later calls are ignored, so a duplicated name never ends with an object.
			/// </summary>
			public void SetResolvedObject(DirectoryObject directoryObject)
			{
				if (hasDuplicates)
					return;

				if (resolvedObject != null)
				{
					hasDuplicates = true;
					resolvedObject = null;
					return;
				}

				resolvedObject = directoryObject;
			}

			public bool HasDuplicates
			{
				get { return this.hasDuplicates; }
			}
		}

		/// <summary>
		/// One subclass per kind of name. Each supplies its filter term, the properties its matcher
		/// reads, its match test, an optional lookup key, and display text for when nothing is
		/// resolved.
		/// </summary>
		private abstract class ResolvingName
		{
			/// <summary>
			/// Checks run in order: first a path whose namespace is exactly "Adaxes"
			/// (case-sensitive), then anything containing '=' as a DN, then UPN and WinNT
			/// principals, and finally a free-form name.
			/// </summary>
			public static ResolvingName Create(string str, DirectoryObjectNameResolver resolver)
			{
				AdsPath path;
				if (AdsPath.TryParse(str, out path)
					&& StringComparer.Ordinal.Equals("Adaxes", path.Namespace))
				{
					switch (path.PathType)
					{
						case AdsPathType.GUID:
							return new ObjectGuidResolvingName(path.Guid);
						case AdsPathType.SID:
							return new ObjectSidResolvingName(path.Sid);
						case AdsPathType.DN:
							return new DNResolvingName(new DN(path.DN));
						// Other path types fall back to matching the whole string as a free-form
						// name.
						default:
							return new AnyNameResolvingName(str);
					}
				}

				// A string with '=' that fails to parse as a DN is not rejected; it falls through
				// to the later checks.
				if (str.IndexOf('=') >= 0)
				{
					try
					{
						return new DNResolvingName(new DN(str));
					}
					catch (FormatException)
					{
					}
				}

				PrincipalCracker principalCracker;
				if (PrincipalCracker.TryParse(str, out principalCracker))
				{
					if (principalCracker.Style == PrincipalStyle.UPN)
					{
						return new UpnResolvingName(
							principalCracker.Username,
							principalCracker.Domain);
					}else if (principalCracker.Style == PrincipalStyle.WinNT)
					{
						// The NetBIOS domain is replaced by the name of the managed domain whose
						// NetBIOS name matches case-insensitively. If none matches, the given
						// domain is kept as it is.
						var domains = resolver.adaxesService.GetManagedDomains();
						var domainName = principalCracker.Domain;
						foreach (var domain in domains)
						{
							if (StringComparer.OrdinalIgnoreCase.Equals(
								domain.NetbiosName, principalCracker.Domain))
							{
								domainName = domain.Name;
								break;
							}
						}
						return new SamAccountNameResolvingName(
							principalCracker.Username,
							domainName);
					}
				}

				// Reached for strings no earlier rule accepted, including principal styles other
				// than UPN and WinNT.
				return new AnyNameResolvingName(str);
			}

			/// <summary>
			/// True when at most one object can match, which lets the matching loop stop at the
			/// first hit.
			/// </summary>
			public abstract bool IsUnique { get; }
			/// <summary>
			/// Null for names that cannot be looked up directly once the search misses them.
			/// </summary>
			public abstract DirectoryObjectKey AsKey { get; }

			public abstract string GetLdapFilterPart();

			/// <summary>
			/// Adds the property names that IsMatched reads, so the search returns them.
			/// </summary>
			public abstract void AddRequiredProperties(HashSet<string> container);

			public abstract bool IsMatched(DirectoryObject directoryObject);

			public abstract string ToDisplayName();
		}

		private class DNResolvingName : ResolvingName
		{
			private DN dn;

			public DNResolvingName(DN dn)
			{
				this.dn = dn;
			}

			public override bool IsUnique
			{
				get { return true; }
			}

			public override DirectoryObjectKey AsKey
			{
				get { return new DNDirectoryObjectKey(this.dn); }
			}

			public override string GetLdapFilterPart()
			{
				return FilterBuilder.Create("distinguishedName", dn.ToString());
			}

			public override void AddRequiredProperties(HashSet<string> container)
			{
			}

			/// <summary>
			/// Compares parsed DNs rather than raw strings.
			/// </summary>
			public override bool IsMatched(DirectoryObject directoryObject)
			{
				return this.dn.CompareTo(new DN(directoryObject.DN)) == 0;
			}

			public override string ToDisplayName()
			{
				return dn.Leaf.Value;
			}
		}

		private class ObjectGuidResolvingName : ResolvingName
		{
			private Guid objectGuid;

			public ObjectGuidResolvingName(Guid objectGuid)
			{
				this.objectGuid = objectGuid;
			}

			public override bool IsUnique
			{
				get { return true; }
			}

			public override DirectoryObjectKey AsKey
			{
				get { return new GuidDirectoryObjectKey(objectGuid); }
			}

			public override string GetLdapFilterPart()
			{
				return FilterBuilder.Create(this.objectGuid);
			}

			public override void AddRequiredProperties(HashSet<string> container)
			{
			}

			public override bool IsMatched(DirectoryObject directoryObject)
			{
				// Uses the object's own Guid, so no extra property is needed.
				return this.objectGuid.Equals(directoryObject.Guid);
			}

			public override string ToDisplayName()
			{
				// "D" gives the hyphenated form of 32 hex digits in groups of 8-4-4-4-12.
				return objectGuid.ToString("D", CultureInfo.InvariantCulture);
			}
		}

		private class ObjectSidResolvingName : ResolvingName
		{
			private Sid objectSid;

			public ObjectSidResolvingName(Sid objectSid)
			{
				this.objectSid = objectSid;
			}

			public override bool IsUnique
			{
				get { return true; }
			}

			public override DirectoryObjectKey AsKey
			{
				get { return new SidDirectoryObjectKey(this.objectSid); }
			}

			public override string GetLdapFilterPart()
			{
				return FilterBuilder.Create(this.objectSid);
			}

			public override void AddRequiredProperties(HashSet<string> container)
			{
				// IsMatched reads objectSid from the properties, so it must be fetched.
				container.Add("objectSid");
			}

			public override bool IsMatched(DirectoryObject directoryObject)
			{
				string objectSidValue;
				if (!directoryObject.Properties.TryGetFirstValue(
					"objectSid", out objectSidValue))
				{
					return false;
				}

				// The string value is parsed into a Sid, so comparison is by SID value, not by
				// text.
				Sid sid = new Sid(objectSidValue);

				return this.objectSid.Equals(sid);
			}

			public override string ToDisplayName()
			{
				return objectSid.ToString();
			}
		}

		private class SamAccountNameResolvingName : ResolvingName
		{
			private string username;
			private string domainName;

			public SamAccountNameResolvingName(string username, string domainName)
			{
				this.username = username;
				this.domainName = domainName;
			}

			/// <summary>
			/// Treated as unique, so the first object with the same account name and domain wins.
			/// </summary>
			public override bool IsUnique
			{
				get { return true; }
			}

			public override DirectoryObjectKey AsKey
			{
				// No key, so an account name the search misses stays unresolved.
				get { return null; }
			}

			/// <summary>
			/// The filter uses only the account name, so same-named objects from other domains are
			/// returned too. The domain check in IsMatched sorts them out.
			/// </summary>
			public override string GetLdapFilterPart()
			{
				return FilterBuilder.Create("sAMAccountName", username);
			}

			public override void AddRequiredProperties(HashSet<string> container)
			{
				container.Add("sAMAccountName");
			}

			public override bool IsMatched(DirectoryObject directoryObject)
			{
				string str;
				if (!directoryObject.Properties.TryGetFirstValue(
					"sAMAccountName",
					out str))
				{
					return false;
				}

				if (!StringComparer.OrdinalIgnoreCase.Equals(str, username))
					return false;

				// The domain here comes from Create, already mapped from NetBIOS to a managed
				// domain's name when one matched.
				if (!StringComparer.OrdinalIgnoreCase.Equals(directoryObject.DomainName, domainName))
					return false;

				return true;
			}

			public override string ToDisplayName()
			{
				return PrincipalCracker.ToNetbiosName(
					username,
					domainName.ToUpperInvariant());
			}
		}

		private class UpnResolvingName : ResolvingName
		{
			private string username;
			private string suffix;

			public UpnResolvingName(string username, string suffix)
			{
				this.username = username;
				this.suffix = suffix;
			}

			public override bool IsUnique
			{
				// Not unique, because one UPN can be met both directly and through a derived name,
				// so two objects may match.
				get { return false; }
			}

			public override DirectoryObjectKey AsKey
			{
				get { return null; }
			}

			/// <summary>
			/// Searches by account name as well as by full UPN. An object without a matching
			/// userPrincipalName can still match through its account name plus domain.
			/// </summary>
			public override string GetLdapFilterPart()
			{
				return "(|" +
					FilterBuilder.Create(
						"sAMAccountName", username)
					+ FilterBuilder.Create(
						"userPrincipalName", BuildUpn())
					+ ")";
			}

			public override void AddRequiredProperties(HashSet<string> container)
			{
				container.Add("sAMAccountName");
				container.Add("userPrincipalName");
			}

			public override bool IsMatched(DirectoryObject directoryObject)
			{
				string upn;
				if (directoryObject.Properties.TryGetFirstValue(
					"userPrincipalName",
					out upn)
					&& StringComparer.OrdinalIgnoreCase.Equals(upn, BuildUpn()))
				{
					return true;
				}

				string samAccountName;
				if (directoryObject.Properties.TryGetFirstValue(
					"sAMAccountName",
					out samAccountName))
				{
					// Builds a name from the object's account name and domain in the same way
					// BuildUpn does. An object with no userPrincipalName, or a different one,
					// still matches; all comparisons ignore case.
					string calculatedUpn = PrincipalCracker.ToKerberosStyleName(
						samAccountName, directoryObject.DomainName);

					if (StringComparer.OrdinalIgnoreCase.Equals(calculatedUpn, BuildUpn()))
						return true;
				}

				return false;
			}

			public override string ToDisplayName()
			{
				return BuildUpn();
			}

			private string BuildUpn()
			{
				return PrincipalCracker.ToKerberosStyleName(username, suffix);
			}
		}

		private class AnyNameResolvingName : ResolvingName
		{
			private string name;

			public AnyNameResolvingName(string name)
			{
				this.name = name;
			}

			/// <summary>
			/// Several objects can share a name, so the loop keeps scanning to detect duplicates.
			/// </summary>
			public override bool IsUnique
			{
				get { return false; }
			}

			public override DirectoryObjectKey AsKey
			{
				// No key, so a free-form name found nowhere, or found twice, is left unresolved.
				get { return null; }
			}

			public override string GetLdapFilterPart()
			{
				return "(|" +
					FilterBuilder.Create(
						"name", name)
					+ FilterBuilder.Create(
						"sAMAccountName", name)
					+ FilterBuilder.Create(
						"displayName", name)
					+ ")";
			}

			public override void AddRequiredProperties(HashSet<string> container)
			{
				container.Add("name");
				container.Add("sAMAccountName");
				container.Add("displayName");
			}

			public override bool IsMatched(DirectoryObject directoryObject)
			{
				string str;

				// Tests name, then sAMAccountName, then displayName, ignoring case and stopping at
				// the first equal value. Objects lacking a property simply skip that test.
				if (directoryObject.Properties.TryGetFirstValue(
					"name", out str)
					&& StringComparer.OrdinalIgnoreCase.Equals(name, str))
				{
					return true;
				}

				if (directoryObject.Properties.TryGetFirstValue(
					"sAMAccountName", out str)
					&& StringComparer.OrdinalIgnoreCase.Equals(name, str))
				{
					return true;
				}

				if (directoryObject.Properties.TryGetFirstValue(
					"displayName", out str)
					&& StringComparer.OrdinalIgnoreCase.Equals(name, str))
				{
					return true;
				}

				return false;
			}

			public override string ToDisplayName()
			{
				return name;
			}
		}
	}
}
