/*
 * Reads domain and forest topology from Active Directory over one LDAP connection: names, the
 * domain functional level, domain controller and global catalog host names, domains and trusts.
 * The root DSE and the default naming context entry are fetched on first use and cached per
 * instance. The Sites, Partitions and System DNs are built from them. Server lookups take two
 * steps: a search yields NTDS settings DNs, then the parent server objects are searched under
 * Sites for their DNS host names.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Directory.Configuration.Relations;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Globalization;
using System.Runtime.Remoting;

namespace Daldalio.Adaxes.Directory.Configuration
{
	internal class DirectoryInfrastructureHelper
	{
		/// <summary>
		/// The last two fields are filled on first access and not refreshed, so an instance
		/// reflects the directory as first read.
		/// </summary>
		private LdapConnection connection;
		private LdapSearchHelper searchHelper;
		private NtdsRootDse rootDse;
		private SearchResultEntry defaultNamingContext;

		public DirectoryInfrastructureHelper(LdapConnection connection)
		{
			if (connection == null) throw new ArgumentNullException("connection");
			this.connection = connection;
			searchHelper = new LdapSearchHelper(this.connection);
		}

		public string DomainName
		{
			get { return Utils.Transform.ExtractDomainNameFromDN(new DN(RootDse.DefaultNamingContext)); }
		}

		public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM DomainFunctionalLevel
		{
			get
			{
				string behaviorVersionStr = LdapSearchHelper.GetTextValue(
					DefaultNamingContext, "msDS-Behavior-Version", false);

				MsDsBehaviorVersion behaviorVersion;
				// A missing msDS-Behavior-Version counts as Windows2000, and a missing
				// nTMixedDomain below counts as 0; present values are parsed with the invariant
				// culture.
				if (behaviorVersionStr == null)
				{
					behaviorVersion = MsDsBehaviorVersion.Windows2000;
				}
				else
				{
					behaviorVersion = (MsDsBehaviorVersion)int.Parse(
						behaviorVersionStr, CultureInfo.InvariantCulture);
				}

				string mixedModeStr = LdapSearchHelper.GetTextValue(
					DefaultNamingContext, "nTMixedDomain", false);

				int mixedMode;
				if (mixedModeStr == null)
				{
					mixedMode = 0;
				}
				else
				{
					mixedMode = int.Parse(mixedModeStr, CultureInfo.InvariantCulture);
				}

				return MsDsBehaviorVersionConverter.ConvertToDomainFunctionalLevel(behaviorVersion, mixedMode);
			}
		}

		public string ForestName
		{
			get { return Utils.Transform.ExtractDomainNameFromDN(new DN(RootDse.RootDomainNamingContext)); }
		}

		public string ForestRootDomain
		{
			get { return RootDse.RootDomainNamingContext; }
		}

		private NtdsRootDse RootDse
		{
			get
			{
				if (rootDse == null)
				{
					// The connection's Directory is cast to LdapDirectoryIdentifier, so the
					// connection must have been created with one.
					rootDse = NtdsRootDse.GetRootDse((LdapDirectoryIdentifier)connection.Directory);
				}

				return rootDse;
			}
		}

		private SearchResultEntry DefaultNamingContext
		{
			get
			{
				if (defaultNamingContext == null)
				{
					// One base read fetches the three attributes used by DomainFunctionalLevel and
					// FetchDomainDCDnsNames, so later calls need no further round trip.
					defaultNamingContext = searchHelper.FetchSingleEntry(RootDse.DefaultNamingContext, true,
						"masteredBy",
						"msDS-Behavior-Version",
						"nTMixedDomain");
				}
				return defaultNamingContext;
			}
		}

		/// <summary>
		/// These DNs are rebuilt on each access, for example cn=Sites followed by the configuration
		/// naming context.
		/// </summary>
		private string SitesDN
		{
			get { return "cn=Sites" + "," + RootDse.ConfigurationNamingContext; }
		}

		private string PartitionsDN
		{
			get { return "cn=Partitions" + "," + RootDse.ConfigurationNamingContext; }
		}

		private string SystemDN
		{
			get { return "cn=System" + "," + RootDse.DefaultNamingContext; }
		}


		public List<string> FetchDomainDCDnsNames()
		{
			string[] domainDCsDN = LdapSearchHelper.GetTextValues(
				DefaultNamingContext, "masteredBy", false);

			// An absent or empty masteredBy yields an empty list without any search.
			if ((domainDCsDN == null) || (domainDCsDN.Length == 0))
			{
				return new List<string>(0);
			}

			return FetchServerDnsNames(domainDCsDN);
		}

		public List<string> FetchForestGlobalCatalogDnsNames()
		{
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			// Combines objectCategory nTDSDSA with the bit match FilterBuilder builds for options
			// and 1, across the Sites subtree; the DNs found then go through the same server
			// lookup as domain controllers.
			filter.Append(FilterBuilder.Create("objectCategory", "nTDSDSA"));
			filter.Append(FilterBuilder.CreateBitAndMatch("options", 1));
			filter.Append(")");

			SearchResultEntryCollection dacSearchResults = searchHelper.FetchSubtree(SitesDN, filter.ToString(), true, "distinguishedName");

			List<string> dacDNs = new List<string>(dacSearchResults.Count);
			foreach (SearchResultEntry se in dacSearchResults)
			{
				string dacDN = LdapSearchHelper.GetTextValue(se, "distinguishedName", false);
				if (dacDN != null)
				{
					dacDNs.Add(dacDN);
				}
			}

			return FetchServerDnsNames(dacDNs);
		}

		public List<string> FetchDomainNames()
		{
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "crossRef"));
			// crossRef entries are read one level under Partitions with a bit match on systemFlags
			// and 3; entries without dnsRoot are skipped.
			filter.Append(FilterBuilder.CreateBitAndMatch("systemFlags", 3));
			filter.Append(")");

			SearchResultEntryCollection domainSearchResult = searchHelper.FetchOneLevelChildren(PartitionsDN,
				filter.ToString(), true, "dnsRoot");

			List<string> domainNames = new List<string>(domainSearchResult.Count);

			foreach (SearchResultEntry se in domainSearchResult)
			{
				string domainName = LdapSearchHelper.GetTextValue(se, "dnsRoot", false);
				if (domainName != null)
				{
					domainNames.Add(domainName);
				}
			}

			return domainNames;
		}

		public List<TrustedRelation> FetchTrustedRelations()
		{
			string filter = FilterBuilder.Create("objectCategory", "trustedDomain");
			string[] attributeNames = { 
				"trustPartner", 
				"trustType",
				"trustDirection",
				"trustAttributes"};

			// Trusted domain objects one level below System are read with false as the third
			// argument, the only search here that does so.
			SearchResultEntryCollection trustsSearchResult = searchHelper.FetchOneLevelChildren(SystemDN, filter, false, attributeNames);

			if (trustsSearchResult.Count == 0)
			{
				return new List<TrustedRelation>();
			}

			List<TrustedRelation> trustedRelations = new List<TrustedRelation>(trustsSearchResult.Count);
			foreach (SearchResultEntry trust in trustsSearchResult)
			{
				TrustedRelation relation = BuildTrustedRelation(trust);
				trustedRelations.Add(relation);
			}

			return trustedRelations;
		}

		private static TrustedRelation BuildTrustedRelation(SearchResultEntry searchResultEntry)
		{
			// All four attributes are read with true as the last argument, unlike the other reads
			// here, and the integers are cast to the trust enums.
			string trustedDomain = LdapSearchHelper.GetTextValue(searchResultEntry, "trustPartner", true);
			TrustType trustType = (TrustType)LdapSearchHelper.GetIntValue(searchResultEntry, "trustType", true);
			TrustDirection trustDirection = (TrustDirection)LdapSearchHelper.GetIntValue(searchResultEntry, "trustDirection", true);
			TrustAttributes trustAttributes = (TrustAttributes)LdapSearchHelper.GetIntValue(searchResultEntry, "trustAttributes", true);

			return new TrustedRelation(trustedDomain, trustType, trustDirection, trustAttributes);
		}

		/// <summary>
		/// For two DSA DNs the filter is (&amp; server clause (| parent DN clause, parent DN clause
		/// )); for one, the (| wrapper is left out. Entries without dnsHostName are skipped, so the
		/// result may be shorter than the input.
		/// </summary>
		private List<string> FetchServerDnsNames(ICollection<string> domainControllersDsaDNs)
		{
			// Returning early keeps the filter from being built with no DN clause.
			if (domainControllersDsaDNs.Count == 0) return new List<string>(0);

			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "server"));
			if (domainControllersDsaDNs.Count > 1) filter.Append("(|");
			foreach (string dsaDN in domainControllersDsaDNs)
			{
				string serverDN = new DN(dsaDN).Parent.ToString();
				filter.Append(FilterBuilder.Create("distinguishedName", serverDN));
			}
			if (domainControllersDsaDNs.Count > 1) filter.Append(")");
			filter.Append(")");

			SearchResultEntryCollection searchResults =
				searchHelper.FetchSubtree(SitesDN, filter.ToString(), true, "dnsHostName");

			List<string> dnsNames = new List<string>(domainControllersDsaDNs.Count);
			foreach (SearchResultEntry se in searchResults)
			{
				string dnsName = LdapSearchHelper.GetTextValue(se, "dnsHostName", false);
				if (dnsName != null)
				{
					dnsNames.Add(dnsName);
				}
			}

			return dnsNames;
		}
	}
}
