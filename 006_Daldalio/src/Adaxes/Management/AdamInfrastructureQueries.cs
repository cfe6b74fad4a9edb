/*
 * Maps between directory service instances and their host DNS names by searching the Sites
 * container of the configuration naming context on the backend server. GetInstancesDnsHostNames
 * runs two searches on one searcher: it first collects every nTDSDSA object, takes each one's
 * parent server DN, then reads dnsHostName from those server objects. GetDSServiceName goes the
 * other way, finding the server by dnsHostName and then its nTDSDSA child. GetDnsHostName reads
 * dnsHostName from the parent of a given service DN with a base-scope search. The class holds no
 * state of its own, so one shared instance serves all callers.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Management
{
	internal class AdamInfrastructureQueries : IAdamInfrastructureQueries
	{
		#region Singleton
		/// <summary>
		/// Built during type initialisation, so every caller shares this single object.
		/// </summary>
		static readonly AdamInfrastructureQueries instance = new AdamInfrastructureQueries();

		public static AdamInfrastructureQueries Instance
		{
			get { return instance; }
		}
		#endregion

		#region IAdamInfrastructureQueries Members
		/// <inheritdoc cref="IAdamInfrastructureQueries.GetInstancesDnsHostNames"/>
		public string[] GetInstancesDnsHostNames()
		{
			// A fresh searcher for each call, so changing its criteria below does not affect other
			// calls.
			DirectorySearcher ds = CreateSearcher();

			ds.SearchParameters.Criteria = new Criteria()
				.AddType("nTDSDSA");

			var values = new List<string>();
			foreach (AdmSearchResult item in ds)
			{
				// Results whose path is not DN-based are skipped, because the parent DN cannot be
				// taken from them.
				if (item.AdsPath.PathType == AdsPathType.DN)
				{
					var dsService = new DN(item.AdsPath.DN);

					// remove "CN=NTDS Settings" rdn
					DN dsServer = dsService.Parent;
					values.Add(dsServer.ToString());
				}
			}

			// Case-insensitive set, so "HOST1" and "host1" reported by two servers count as one
			// name.
			var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			// With no nTDSDSA objects found, the second search is skipped and an empty array is
			// returned.
			if (values.Count > 0)
			{
				// get 'dnsHostName' attr from 'server' objects: values names of 'server' objects
				ds.SearchParameters.Criteria = Criteria.Create("distinguishedName", values, "*");
				// Clearing first means only dnsHostName is loaded for the server objects.
				ds.SearchParameters.PropertiesToLoad.Clear();
				ds.SearchParameters.PropertiesToLoad.AddRange(
					new[] { "dnsHostName" }
					);

				foreach (AdmSearchResult item in ds)
				{
					string dnsHostName = GetDnsHostName(item);
					if (!string.IsNullOrEmpty(dnsHostName))
					{
						names.Add(dnsHostName);
					}
				}
			}

			// The order of names follows the HashSet and is not sorted.
			string[] result = new string[names.Count];
			names.CopyTo(result);
			return result;
		}

		/// <inheritdoc cref="IAdamInfrastructureQueries.GetDSServiceName"/>
		public string GetDSServiceName(string dnsHostName)
		{
			DirectorySearcher ds = CreateSearcher();

			// Finds server objects whose dnsHostName equals the argument.
			ds.SearchParameters.Criteria = Criteria.Create("dnsHostName", new[] {dnsHostName}, "server");
			AdmSearchResult[] results;
			using (ISearchResultIterator it = ds.ExecuteSearch())
			{
				results = it.FetchAll();
			}

			// Null when no server matches; when several match, only the first is used.
			if (results.Length == 0)
				return null;

			// get 'server' object
			ds.SearchParameters.BaseObjectPath = results[0].AdsPath;

			// get 'nTDSDSA' child of 'server' object
			ds.SearchParameters.Criteria = new Criteria().AddType("nTDSDSA");

			using (ISearchResultIterator it = ds.ExecuteSearch())
			{
				results = it.FetchAll();
			}

			if (results.Length == 0)
				return null;

			// The DN of the first nTDSDSA result is returned; null above means no such child
			// exists.
			return results[0].AdsPath.DN;
		}

		/// <inheritdoc cref="IAdamInfrastructureQueries.GetDnsHostName"/>
		public string GetDnsHostName(string dsServiceName)
		{
			// The parent of the service DN is the server object, for example "CN=NTDS
			// Settings,CN=HOST1,..." gives "CN=HOST1,...".
			var ntdsApath = new DN(dsServiceName);
			DN nntdsDsaContainer = ntdsApath.Parent;

			// Get 'dnsHostName' attr from 'server' object
			DirectorySearcher ds = DirectorySearcherBuilder.Default(
					new AdsPath(BackendInfo.Instance.Server, nntdsDsaContainer.ToString())
				)
				.Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_BASE)
				.AddPropertiesToLoad("dnsHostName")
				.Build();
			// A COMException from the search returns null instead of propagating.
			try
			{
				AdmSearchResult[] results;
				using (ISearchResultIterator it = ds.ExecuteSearch())
				{
					results = it.FetchAll();
				}

				if (results.Length == 0)
					return null;

				return GetDnsHostName(results[0]);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Can't find path - no such server or DS service is stopped.
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Rooted at "cn=Sites," plus the configuration naming context, with result caching turned
		/// off.
		/// </summary>
		private static DirectorySearcher CreateSearcher()
		{
			var serviceRootDse = NtdsRootDse.GetRootDse(BackendInfo.Instance.DirectoryIdentifier);
			string sitesContainer = "cn=Sites," + serviceRootDse.ConfigurationNamingContext;
			return DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, sitesContainer))
				.DoNotCacheResults()
				.Build();
		}

		/// <summary>
		/// Returns null when dnsHostName was not returned; callers treat null and empty as no name.
		/// </summary>
		private static string GetDnsHostName(AdmSearchResult searchResult)
		{
			if (searchResult.Properties.Contains("dnsHostName"))
			{
				return (string)searchResult.Properties["dnsHostName"].Value;
			}
			else
			{
				return null;
			}
		}
	}
}
