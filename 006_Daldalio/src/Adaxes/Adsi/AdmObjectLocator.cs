/*
 * Resolves an ADSI bind path to one directory search result by choosing a server and an LDAP base
 * for each kind of path. Locate dispatches on the path type. When a path names no server, most
 * branches find one through an inter-forest lookup, a registered managed domain, a replica lookup
 * or the current backend server, then pass a rewritten path to FetchEntry. FetchEntry does a
 * base-scope search and, if the object is missing and its DN lies under a Deleted Objects
 * container, repeats the search with tombstones visible. Schema objects instead take a one-level
 * search of the schema naming context by display name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Adsi
{
	internal static class AdmObjectLocator
	{
		/// <summary>
		/// Any path type not listed here throws NotSupportedException; requestedAttributes is
		/// passed unchanged to each locator.
		/// </summary>
		public static AdmSearchResult Locate(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			switch (bindPath.PathType)
			{
			case AdsPathType.DN:
				return LocateByDN(bindPath, clientContext, pipelined, requestedAttributes);
			case AdsPathType.Guid:
				return LocateByGuid(bindPath, clientContext, pipelined, requestedAttributes);
			case AdsPathType.RootDse:
				return LocateRootDse(bindPath, clientContext, pipelined, requestedAttributes);
			case AdsPathType.ServerRoot:
				return LocateServerRoot(bindPath, clientContext, pipelined, requestedAttributes);
			case AdsPathType.Schema:
				return LocateSchemaObject(bindPath, clientContext, pipelined, requestedAttributes);
			case AdsPathType.Sid:
				return LocateBySid(bindPath, clientContext, pipelined, requestedAttributes);
			case AdsPathType.WellKnownGuid:
				return LocateByWellKnownGuid(bindPath, clientContext, pipelined, requestedAttributes);
			default:
				throw new NotSupportedException();
			}
		}
		private static AdmSearchResult LocateByDN(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			// With no server, the server holding a replica of the DN is looked up; the DN serves
			// both as the name to resolve and as the path to rebuild.
			if (bindPath.Server == null)
			{
				return FetchEntry(GetDefaultAdsPathForDN(bindPath.DN, bindPath.DN), clientContext, pipelined, requestedAttributes);
			}
			return FetchEntry(bindPath, clientContext, pipelined, requestedAttributes);
		}
		private static AdmSearchResult LocateByGuid(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string server;
			// Without a server, the GUID is resolved across forests to find its server. Only the
			// COM error for Win32 code 8240 falls back to the backend server; any other COM error
			// propagates.
			if (bindPath.Server == null)
			{
				try
				{
					server = InterForestQueries.GetObjectByGuid(bindPath.Guid, null).AdsPath.Server;
				}
				catch (COMException ex)
				{
					if (ex.ErrorCode != ComHresult.FromWin32(8240))
					{
						throw;
					}
					server = BackendInfo.Current.Server;
				}
			}
			else
			{
				server = bindPath.Server;
			}
			// Keeps the original namespace and GUID-form path and substitutes only the server.
			return FetchEntry(new AdsPath(bindPath.Namespace, server, bindPath.Path), clientContext, pipelined, requestedAttributes);
		}
		private static AdmSearchResult LocateRootDse(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string text = bindPath.Server;
			if (text == null)
			{
				text = BackendInfo.Current.Server;
			}
			// The path part is left empty, so only the server distinguishes this RootDSE request.
			return FetchEntry(new AdsPath(bindPath.Namespace, text, ""), clientContext, pipelined, requestedAttributes);
		}
		private static AdmSearchResult LocateServerRoot(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			NtdsRootDse rootDse = ServerInfoFactory.GetServerInfo(bindPath.Server).RootDse;
			// A server that reports no default naming context is bound at its RootDSE; otherwise
			// its default naming context is used. Both paths use the "Adaxes" namespace.
			if (rootDse.DefaultNamingContext == null)
			{
				return LocateRootDse(new AdsPath("Adaxes", bindPath.Server, "RootDSE"), clientContext, pipelined, requestedAttributes);
			}
			return FetchEntry(new AdsPath("Adaxes", bindPath.Server, rootDse.DefaultNamingContext), clientContext, pipelined, requestedAttributes);
		}
		private static AdmSearchResult LocateSchemaObject(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string text = bindPath.Server;
			NtdsServerInfo ntdsServerInfo = null;
			// A named server is kept if the schema item is not found, or if it has no
			// X-DALDALIO-ADM-CONTEXT extension, or if that extension lists this server's context
			// id. Otherwise text is cleared so the backend server is used.
			if (text != null)
			{
				ntdsServerInfo = ServerInfoFactory.GetServerInfo(new NtdsDirectoryIdentifier(text));
				INtdsSchema schema = ntdsServerInfo.Schema;
				// The name is tried as an attribute type first and as an object class only if that
				// fails.
				LdapSchemaItem ldapSchemaItem = schema.TryGetAttributeType(bindPath.SchemaObject);
				if (ldapSchemaItem == null)
				{
					ldapSchemaItem = schema.TryGetObjectClass(bindPath.SchemaObject);
				}
				if (ldapSchemaItem != null)
				{
					LdapSchemaExtension ldapSchemaExtension = ldapSchemaItem.FindExtension("X-DALDALIO-ADM-CONTEXT");
					if (ldapSchemaExtension != null)
					{
						string value = ntdsServerInfo.ContextInfo.ContextId.ToString();
						if (!ldapSchemaExtension.HasValue(value))
						{
							text = null;
						}
					}
				}
			}
			// The server info is reloaded for the backend server because the schema naming context
			// below must come from the server actually searched.
			if (text == null)
			{
				text = BackendInfo.Current.Server;
				ntdsServerInfo = ServerInfoFactory.GetServerInfo(new NtdsDirectoryIdentifier(text));
			}
			DirectorySearcher directorySearcher = new DirectorySearcher(clientContext, pipelined);
			directorySearcher.SearchParameters.BaseObjectPath = new AdsPath("Adaxes", text, ntdsServerInfo.RootDse.SchemaNamingContext);
			directorySearcher.SearchParameters.Filter = FilterBuilder.Create("lDAPDisplayName", bindPath.SchemaObject);
			// With no requested attributes, the LDAP "1.1" selector asks for no attributes, so
			// only the entry itself comes back.
			if (requestedAttributes != null && requestedAttributes.Length != 0)
			{
				directorySearcher.SearchParameters.PropertiesToLoad.AddRange(requestedAttributes);
			}
			else
			{
				directorySearcher.SearchParameters.PropertiesToLoad.Add("1.1");
			}
			directorySearcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			// Referrals are never chased, and one-level scope matches only direct children of the
			// schema naming context.
			directorySearcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			using (IEnumerator<AdmSearchResult> enumerator = directorySearcher.GetEnumerator())
			{
				// Only the first match is returned. No match throws a no-such-object error for the
				// original bind path.
				if (!enumerator.MoveNext())
				{
					throw new NoSuchObjectExceptionBuilder(bindPath).CreateException();
				}
				return enumerator.Current;
			}
		}
		private static AdmSearchResult LocateBySid(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string text;
			if (bindPath.Server == null)
			{
				// For an account SID with no server, its domain SID is compared with each
				// registered domain whose status is Operating. The first match is retried with
				// that domain name as server. A COM error there leaves the loop and falls through
				// to the inter-forest lookup.
				if (bindPath.Sid.IsAccountSid())
				{
					Sid accountDomainSid = bindPath.Sid.AccountDomainSid;
					foreach (ManagedDomain managedDomain in ManagedDomainServices.RegisteredDomains)
					{
						if (managedDomain.Status == ManagedDomainStatus.Operating && accountDomainSid.Equals(managedDomain.SecurityIdentifier))
						{
							try
							{
								return LocateBySid(new AdsPath(bindPath.Namespace, managedDomain.Name, bindPath.Sid), clientContext, pipelined, requestedAttributes);
							}
							catch (COMException)
							{
								break;
							}
						}
					}
				}
				try
				{
					text = InterForestQueries.GetObjectBySid(bindPath.Sid, null).AdsPath.Server;
				}
				catch (COMException ex)
				{
					// If the inter-forest lookup fails with error 8240, the SID is tried directly
					// on the backend server. If that also throws a COM error, the first lookup's
					// exception is rethrown instead of the second.
					if (ex.ErrorCode != ComHresult.FromWin32(8240))
					{
						throw;
					}
					try
					{
						return LocateBySid(new AdsPath(bindPath.Namespace, BackendInfo.Current.Server, bindPath.Sid), clientContext, pipelined, requestedAttributes);
					}
					catch (COMException)
					{
						throw ex;
					}
				}
			}
			else
			{
				text = bindPath.Server;
			}
			// The SID is sent as a "<SID=hex>" DN built from its binary form, so FetchEntry's
			// base-scope search finds the object by SID on the chosen server.
			Sid sid = bindPath.Sid;
			byte[] array = new byte[sid.BinaryLength];
			sid.GetBinaryForm(array, 0);
			return FetchEntry(new AdsPath("Adaxes", text, "<SID=" + Transform.ToHexString(array) + ">"), clientContext, pipelined, requestedAttributes);
		}
		private static AdmSearchResult LocateByWellKnownGuid(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			if (bindPath.Server == null)
			{
				// The well-known GUID value is cast to DNWithBinary, and its DN selects a replica
				// server while the original path text is kept.
				return FetchEntry(GetDefaultAdsPathForDN(((DNWithBinary)bindPath.WellKnownGuid).DN, bindPath.Path), clientContext, pipelined, requestedAttributes);
			}
			return FetchEntry(bindPath, clientContext, pipelined, requestedAttributes);
		}
		/// <summary>
		/// Returns path bound to a server holding a replica of dn. If no such server exists, it
		/// throws a no-such-object error naming path alone.
		/// </summary>
		private static AdsPath GetDefaultAdsPathForDN(string dn, string path)
		{
			string objectReplicaServerName = DirectoryObjectInfo.GetObjectReplicaServerName(new DN(dn));
			if (objectReplicaServerName == null)
			{
				throw new NoSuchObjectExceptionBuilder(new AdsPath(null, path)).CreateException();
			}
			return new AdsPath(objectReplicaServerName, path);
		}
		/// <summary>
		/// Looks up exactly the entry at adsPath with a base-scope search that chases subordinate
		/// and external referrals. An empty result or a COM error 8240 both lead to a tombstone
		/// retry when the path lies under Deleted Objects; any other COM error propagates at once.
		/// </summary>
		private static AdmSearchResult FetchEntry(AdsPath adsPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			DirectorySearcher directorySearcher = new DirectorySearcher(clientContext, pipelined);
			// Keeps the 8240 error so it can be rethrown if the tombstone retry also finds
			// nothing.
			COMException ex = null;
			try
			{
				directorySearcher.SearchParameters.BaseObjectPath = adsPath;
				directorySearcher.SearchParameters.Filter = "(objectClass=*)";
				if (requestedAttributes == null || requestedAttributes.Length == 0)
				{
					directorySearcher.SearchParameters.PropertiesToLoad.Add("1.1");
				}
				else
				{
					directorySearcher.SearchParameters.PropertiesToLoad.AddRange(requestedAttributes);
				}
				directorySearcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE | ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL;
				directorySearcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
				AdmSearchResult admSearchResult = null;
				using (IEnumerator<AdmSearchResult> enumerator = directorySearcher.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						admSearchResult = enumerator.Current;
					}
				}
				if (admSearchResult != null)
				{
					return admSearchResult;
				}
			}
			catch (COMException ex2)
			{
				if (ex2.ErrorCode != ComHresult.FromWin32(8240))
				{
					throw;
				}
				ex = ex2;
			}
			// The same searcher, with every parameter already set, is reused with Tombstone on so
			// that deleted objects become visible.
			if (IsInDeletedObjectsContainer(adsPath))
			{
				directorySearcher.Tombstone = true;
				AdmSearchResult admSearchResult2 = null;
				using (IEnumerator<AdmSearchResult> enumerator2 = directorySearcher.GetEnumerator())
				{
					if (enumerator2.MoveNext())
					{
						admSearchResult2 = enumerator2.Current;
					}
				}
				if (admSearchResult2 != null)
				{
					return admSearchResult2;
				}
			}
			// The captured directory error wins. The generic no-such-object error is used only
			// when the first search returned nothing.
			throw ex ?? new NoSuchObjectExceptionBuilder(adsPath).CreateException();
		}
		private static bool IsInDeletedObjectsContainer(AdsPath adsPath)
		{
			// Only DN-type paths qualify, so GUID, SID and other paths never get a tombstone
			// retry.
			if (adsPath.PathType != AdsPathType.DN)
			{
				return false;
			}
			Rdn rdn = new Rdn("cn=Deleted Objects");
			// Walks from the full DN up to the empty DN, testing each level's leaf RDN; for
			// example, CN=x,CN=Deleted Objects,DC=corp matches at its parent.
			for (DN empty = new DN(), current = new DN(adsPath.DN); !current.Equals(empty); current = current.Parent)
			{
				if (current.Leaf.Equals(rdn))
				{
					return true;
				}
			}
			return false;
		}
	}
}
