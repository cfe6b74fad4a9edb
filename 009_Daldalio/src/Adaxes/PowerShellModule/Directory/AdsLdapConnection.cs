using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.Interop;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// Connection used when no management service is given: every open, search and membership call
	/// goes straight to the directory server over LDAP, and all paths are built with the "LDAP"
	/// provider. Features that only the service offers (password self-service, account tokens) are
	/// not supported.
	/// </summary>
	internal class AdsLdapConnection : AdsConnection
	{
		public AdsLdapConnection(string server, System.Net.NetworkCredential credential)
			: base(server, credential)
		{ }

		/// <summary>
		/// The new connection keeps the same credential and changes only the server.
		/// </summary>
		public override AdsConnection CreateConnectionToAnotherServer(string anotherServer)
		{ return new AdsLdapConnection(anotherServer, Credential); }

		public override AdsObjectAdapter OpenObject(string objectPath, int flags)
		{
			return new LdapObjectAdapter(CreateAdsPath(objectPath), this, flags);
		}

		public override IADs OpenAdsObject(string objectPath, int flags)
		{
			// Without a credential, null user name and password bind as the current user.
			return UnsafeNativeMethods.AdsOpenObject(CreateAdsPath(objectPath).ToString(), UserName, Password, flags);
		}

		public override DirectoryObjectSearcher CreateSearcher(string baseObjectPath)
		{ return new LdapDirectoryObjectSearcher(baseObjectPath, this); }

		public override AdsMembershipManager CreateMembershipManager()
		{
			return new LdapMembershipManager(this);
		}

		private string UserName
		{
			get { return Credential == null ? null : NetworkCredentialHelper.ExtractUserName(Credential); }
		}

		private string Password
		{
			get { return Credential == null ? null : Credential.Password; }
		}

		private AdsPath CreateAdsPath(string objectPath)
		{ return new AdsPath("LDAP", Server, objectPath); }

		#region LdapDirectoryObjectSearcher

		private class LdapDirectoryObjectSearcher : DirectoryObjectSearcher
		{
			public LdapDirectoryObjectSearcher(string baseObjectPath, AdsLdapConnection connection)
				: base(baseObjectPath, connection)
			{ }

			/// <summary>
			/// Nothing is sent to the server until enumeration starts. A raw LDAP filter in the
			/// settings wins over the criteria; criteria that cannot be expressed as an LDAP filter
			/// are not supported without the service.
			/// </summary>
			public override IEnumerable<AdmSearchResult> ExecuteSearch()
			{
				var connection = (AdsLdapConnection)Connection;
				string filter = Settings.SearchFilter ?? FilterBuilder.Extract(Settings.Criteria);
				if (filter == null)
				{ throw new NotSupportedException(Strings.ErrorServiceNotSupportFeature); }

				using (var root = new DirectoryEntry(connection.CreateAdsPath(Settings.BaseObjectPath).ToString(),
					connection.UserName, connection.Password, AuthenticationTypes.Secure))
				using (var searcher = new DirectorySearcher(root, filter))
				{
					searcher.CacheResults = false;
					// A zero page size or size limit leaves the searcher's own setting in place.
					if (Settings.PageSize != 0)
					{ searcher.PageSize = Settings.PageSize; }
					if (Settings.SizeLimit != 0)
					{ searcher.SizeLimit = Settings.SizeLimit; }
					foreach (string property in Settings.PropertiesToLoad)
					{ searcher.PropertiesToLoad.Add(property); }
					searcher.ReferralChasing = Settings.ChaseReferrals ? ReferralChasingOption.All : ReferralChasingOption.None;
					searcher.SearchScope = ConvertSearchScope(Settings.SearchScope);
					searcher.Tombstone = Settings.Tombstone;

					using (SearchResultCollection results = searcher.FindAll())
					{
						foreach (SearchResult result in results)
						{ yield return ConvertSearchResult(result); }
					}
				}
			}

			/// <summary>
			/// Types are taken from the values the searcher returns, since it gives no syntax.
			/// </summary>
			private static AdmSearchResult ConvertSearchResult(SearchResult result)
			{
				var searchResult = new AdmSearchResult(new AdsPath(result.Path));
				foreach (string propertyName in result.Properties.PropertyNames)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adspath"))
					{ continue; }
					ResultPropertyValueCollection values = result.Properties[propertyName];
					var array = new object[values.Count];
					values.CopyTo(array, 0);
					searchResult.AddEx(propertyName, GetAdsType(array.Length == 0 ? null : array[0]), array);
				}
				return searchResult;
			}

			private static ADSTYPEENUM GetAdsType(object value)
			{
				if (value is string) return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
				if (value is int) return ADSTYPEENUM.ADSTYPE_INTEGER;
				if (value is long) return ADSTYPEENUM.ADSTYPE_LARGE_INTEGER;
				if (value is bool) return ADSTYPEENUM.ADSTYPE_BOOLEAN;
				if (value is DateTime) return ADSTYPEENUM.ADSTYPE_UTC_TIME;
				if (value is byte[]) return ADSTYPEENUM.ADSTYPE_OCTET_STRING;
				return ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC;
			}

			private static System.DirectoryServices.SearchScope ConvertSearchScope(ADSearchScope adSearchScope)
			{
				switch (adSearchScope)
				{
					case ADSearchScope.Base:
						return System.DirectoryServices.SearchScope.Base;
					case ADSearchScope.OneLevel:
						return System.DirectoryServices.SearchScope.OneLevel;
					case ADSearchScope.Subtree:
						return System.DirectoryServices.SearchScope.Subtree;
					default:
						throw new ArgumentOutOfRangeException("adSearchScope");
				}
			}
		}

		#endregion

		#region LdapObjectAdapter

		/// <summary>
		/// Wraps each object that comes back from a container call in another LdapObjectAdapter, so
		/// children stay on this connection.
		/// </summary>
		private class LdapObjectAdapter : AdsObjectAdapter
		{
			public LdapObjectAdapter(AdsPath path, AdsLdapConnection connection, int openAdsObjectFlags)
				: base(path, connection, openAdsObjectFlags)
			{ }

			public LdapObjectAdapter(IADs adsObject, AdsLdapConnection connection)
				: base(adsObject, connection)
			{ }

			public override IEnumerator GetEnumerator()
			{
				foreach (IADs item in ((IADsContainer)AdsObject))
				{
					yield return new LdapObjectAdapter(item, (AdsLdapConnection)Connection);
				}
			}

			public override object GetObject(string className, string relativeName)
			{
				return new LdapObjectAdapter(
					(IADs)((IADsContainer)AdsObject).GetObject(className, relativeName),
					(AdsLdapConnection)Connection);
			}

			public override object Create(string className, string relativeName)
			{
				return new LdapObjectAdapter(
					(IADs)((IADsContainer)AdsObject).Create(className, relativeName),
					(AdsLdapConnection)Connection);
			}

			public override object CopyHere(string sourcePath, string newName)
			{
				return new LdapObjectAdapter(
					(IADs)((IADsContainer)AdsObject).CopyHere(sourcePath, newName),
					(AdsLdapConnection)Connection);
			}

			public override object MoveHere(string sourceName, string newName)
			{
				return new LdapObjectAdapter(
					(IADs)((IADsContainer)AdsObject).MoveHere(sourceName, newName),
					(AdsLdapConnection)Connection);
			}

			/// <summary>
			/// The directory's own delete operation removes the whole subtree; a leaf delete goes
			/// through the parent container and fails for an object with children. AUTO tries the
			/// subtree first and then the leaf, throwing the first error if both fail.
			/// </summary>
			public override void DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM flags)
			{
				switch (flags)
				{
					case ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE:
						((IADsDeleteOps)AdsObject).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
						return;
					case ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF:
						DeleteLeaf();
						return;
					default:
						try
						{
							((IADsDeleteOps)AdsObject).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
						}
						catch (COMException e)
						{
							try
							{
								DeleteLeaf();
							}
							catch (COMException)
							{
								throw e;
							}
						}
						return;
				}
			}

			private void DeleteLeaf()
			{
				var parentPath = new AdsPath(AdsObject.Parent);
				var parent = (IADsContainer)Connection.OpenAdsObject(parentPath.Path,
					(int)ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
				parent.Delete(AdsObject.Class, AdsObject.Name);
			}

			/// <summary>
			/// A directory object keeps its own path current after a move or rename, so there is
			/// nothing to refresh.
			/// </summary>
			public override void UpdateAdsPath()
			{ }

			public override PasswordSelfServiceOps GetPasswordSelfServiceOps(string objectPath)
			{
				throw new NotSupportedException(Strings.ErrorServiceNotSupportFeature);
			}

			public override IAccountTokenOps GetAccountTokenOps()
			{
				throw new NotSupportedException(Strings.ErrorServiceNotSupportFeature);
			}
		}

		#endregion

		#region LdapMembershipManager

		/// <summary>
		/// Finds members and parent groups with one search in the default naming context of the
		/// server; indirect membership uses the in-chain matching rule.
		/// </summary>
		private class LdapMembershipManager : AdsMembershipManager
		{
			private const string InChainMatchingRule = ":1.2.840.113556.1.4.1941:";

			public LdapMembershipManager(AdsLdapConnection connection)
				: base(connection)
			{ }

			public override IEnumerable<AdmSearchResult> GetGroupMembers(string groupPath,
				bool includeIndirectMembers, ICollection<string> propertiesToFetch)
			{
				string attribute = includeIndirectMembers ? "memberOf" + InChainMatchingRule : "memberOf";
				return Search(FilterBuilder.Create(attribute, GetDistinguishedName(groupPath)), propertiesToFetch);
			}

			public override IEnumerable<AdmSearchResult> GetParentGroups(string principalPath,
				bool includeIndirectParentGroups, ICollection<string> propertiesToFetch)
			{
				string attribute = includeIndirectParentGroups ? "member" + InChainMatchingRule : "member";
				return Search(FilterBuilder.Create(attribute, GetDistinguishedName(principalPath)), propertiesToFetch);
			}

			/// <summary>
			/// The path may be a GUID or SID form, so the DN the filter needs is read from the object.
			/// </summary>
			private string GetDistinguishedName(string objectPath)
			{
				using (AdsObjectAdapter adsObject = Connection.OpenObject(objectPath))
				{ return (string)adsObject.Get("distinguishedName"); }
			}

			private IEnumerable<AdmSearchResult> Search(string filter, ICollection<string> propertiesToFetch)
			{
				var searcher = Connection.CreateSearcher(Connection.RootDse.DefaultNamingContext);
				if (propertiesToFetch != null)
				{ searcher.Settings.PropertiesToLoad.AddRange(propertiesToFetch); }

				searcher.Settings.SearchFilter = filter;
				searcher.Settings.SearchScope = ADSearchScope.Subtree;
				// Paging keeps large groups from being cut off by a server size limit.
				searcher.Settings.PageSize = 500;
				return searcher.ExecuteSearch();
			}
		}

		#endregion
	}
}
