/*
 * Holds the state for one access-information fetch for one trustee. The constructor takes the
 * trustee's user info and full SID set from the access token, and callers then fill
 * SecurableObjects. ResolveContainingObjectDN maps the DNs that those objects reference
 * (managed-by, manager, secretaries and assistant) to SIDs through a single batch directory query.
 * That query runs on the first call and its map is kept, so objects added to SecurableObjects
 * after that call are never resolved.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	internal sealed class FetchAccessInfoContext
	{
		public FetchAccessInfoContext(AccessToken trusteeAccessToken)
		{
			this.securableObjects = new List<SecurableObject>();
			this.userInfo = trusteeAccessToken.UserInfo;
			// The SID set is built once, here, and shared through TrusteeSids for the whole fetch.
			this.trusteeSids = trusteeAccessToken.BuildAllSids();
		}

		public List<SecurableObject> SecurableObjects
		{
			get { return this.securableObjects; }
		}

		public AccessTokenUserInfo UserInfo
		{
			get { return this.userInfo; }
		}

		public HashSet<Sid> TrusteeSids
		{
			get { return this.trusteeSids; }
		}

		public Sid ResolveContainingObjectDN(string objectDN)
		{
			// The map is built lazily on the first lookup and then frozen, so SecurableObjects
			// must be complete before the first call.
			if (this.resolvedContainingObjectDNs == null)
			{
				this.resolvedContainingObjectDNs = ResolveContainingObjectDNs();
			}

			Sid sid;
			if (this.resolvedContainingObjectDNs.TryGetValue(objectDN, out sid))
			{
				return sid;
			}

			// Null means the DN was not referenced by any securable object, was not found, had no
			// objectSid, or was a builtin SID that could not be qualified. The lookup ignores
			// case.
			return null;
		}

		private Dictionary<string, Sid> ResolveContainingObjectDNs()
		{
			// Gathers the related-object DNs from all four relationship fields of every securable
			// object, so that one query resolves them all.
			HashSet<AdsPath> objectPaths = new HashSet<AdsPath>();
			foreach (SecurableObject securableObject in this.securableObjects)
			{
				if (securableObject.ManagedByDNs != null)
				{
					foreach (string managedBy in securableObject.ManagedByDNs)
					{
						objectPaths.Add(new AdsPath(null, managedBy));
					}
				}

				if (!string.IsNullOrEmpty(securableObject.ManagerDN))
				{
					objectPaths.Add(new AdsPath(null, securableObject.ManagerDN));
				}

				if (securableObject.SecretaryDNs != null)
				{
					foreach (string secretaryDN in securableObject.SecretaryDNs)
					{
						objectPaths.Add(new AdsPath(null, secretaryDN));
					}
				}

				if (!string.IsNullOrEmpty(securableObject.AssistantDN))
				{
					objectPaths.Add(new AdsPath(null, securableObject.AssistantDN));
				}
			}

			// When nothing is referenced, the directory query is skipped, and an empty map with
			// the same case-insensitive comparer is returned.
			if (objectPaths.Count == 0)
			{
				return new Dictionary<string, Sid>(0, StringComparer.OrdinalIgnoreCase);
			}

			List<Daldalio.Adaxes.Adsi.Search.AdmSearchResult> resolvedObjects =
				InterForestQueries.FindObjects(objectPaths, new string[] { "objectSid" });
			var resultsMap = new Dictionary<string, Sid>(
				resolvedObjects.Count, StringComparer.OrdinalIgnoreCase);
			foreach (Daldalio.Adaxes.Adsi.Search.AdmSearchResult searchResult in resolvedObjects)
			{
				// The map is keyed by DN, so results whose path is not a DN cannot be stored and
				// are skipped.
				if (searchResult.AdsPath.PathType != AdsPathType.DN)
				{
					continue;
				}

				string objectDNStr = searchResult.AdsPath.DN;

				if (!searchResult.Properties.Contains("objectSid"))
				{
					continue;
				}

				var objectSid = new Sid(
					(byte[]) searchResult.Properties["objectSid"].Value, 0);

				// A builtin SID needs the domain of the object's DN to be paired with it, so that
				// it can be told apart from the same group in other domains.
				if (objectSid.IsBuiltin())
				{
					objectSid = CreateFullQualifiedBuiltinSid(objectSid, objectDNStr);
					if (objectSid == null)
					{
						continue;
					}
				}

				// The indexer overwrites on a repeated DN, so the last result wins.
				resultsMap[searchResult.AdsPath.DN] = objectSid;
			}

			return resultsMap;
		}

		/// <summary>
		/// Returns null when the DN's domain is not a managed domain, or is not operating. The
		/// caller then leaves that DN out of the map.
		/// </summary>
		private static FullQualifiedBuiltinSid CreateFullQualifiedBuiltinSid(
			Sid objectSid, string objectDNStr)
		{
			string objectDomain = AdsiHelper.GetObjectDomain(new DN(objectDNStr));
			if (!ManagedDomainServices.IsManagedDomain(objectDomain))
			{
				return null;
			}

			ManagedDomain managedDomain =
				ManagedDomainServices.GetManagedDomain(objectDomain);
			if (!managedDomain.Status.IsOperating)
			{
				return null;
			}

			return new FullQualifiedBuiltinSid(objectSid.SecurityIdentifier, managedDomain.SecurityIdentifier.SecurityIdentifier);
		}

		/// <summary>
		/// Stays null until ResolveContainingObjectDN first runs.
		/// </summary>
		private Dictionary<string, Sid> resolvedContainingObjectDNs;

		private readonly List<SecurableObject> securableObjects;

		private readonly AccessTokenUserInfo userInfo;

		private readonly HashSet<Sid> trusteeSids;

	}
}
