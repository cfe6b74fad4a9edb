/*
 * Reads the domain and forest layout seen through one LDAP connection: which controllers serve the
 * domain, which servers are global catalogs, which domains and trusts exist, the UPN suffixes and
 * the functional levels. RootDSE is read on first use and held in a field; every search base
 * (Sites, Partitions, System) and every name or level property is derived from it. Both controller
 * lists follow the same path: first collect NTDS Settings DNs (from the domain head's masteredBy,
 * or by a search for global catalog DSAs under Sites), then pass them to FetchServerDnsNames. That
 * method turns each DN into its parent server object and reads dnsHostName. The domain head entry
 * is also fetched once and kept, so repeated calls reuse both cached entries. The constructor only
 * needs a non-null connection; no other call order is required.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;

/// <summary>
/// Reads domain controllers, global catalogs, domains, trusts and UPN suffixes over one LDAP
/// connection, caching RootDSE and the domain head entry.
/// </summary>
internal class DirectoryInfrastructureHelper
{
    private readonly ILdapConnection connection;
    private readonly LdapSearchHelper searchHelper;

    /// <summary>
    /// Null until RootDse is first read; almost every public member goes through that property, so
    /// the first call on a new helper costs a RootDSE request.
    /// </summary>
    private NtdsRootDse rootDse;
    private SearchResultEntry defaultNamingContext;

    public DirectoryInfrastructureHelper(ILdapConnection connection)
    {
        // Rejected at once, because the search helper and the lazy RootDSE read both depend on
        // this connection.
        if (connection == null)
            throw new ArgumentNullException("connection");

        this.connection = connection;
        searchHelper = new LdapSearchHelper(this.connection);
    }

    public string DomainName
    {
        // Converts the DN to a DNS name, e.g. DC=corp,DC=example,DC=com becomes corp.example.com.
        get { return Transform.ExtractDomainNameFromDN(new DN(RootDse.DefaultNamingContext)); }
    }

    public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM DomainFunctionalLevel
    {
        get
        {
            // The raw integer from RootDSE is cast to MsDsBehaviorVersion and then mapped to the
            // public functional level enum.
            return MsDsBehaviorVersionConverter.ConvertToDomainFunctionalLevel((MsDsBehaviorVersion)RootDse.DomainFunctionality);
        }
    }

    public string ForestName
    {
        // Gives a DNS name, unlike ForestRootDomain, which returns the same naming context as a
        // raw DN.
        get { return Transform.ExtractDomainNameFromDN(new DN(RootDse.RootDomainNamingContext)); }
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
                // Loaded lazily on first use and kept for the lifetime of this helper; later
                // RootDSE changes are not seen.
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
                // masteredBy on the domain head lists the NTDS Settings DNs of the domain's
                // controllers.
                defaultNamingContext = searchHelper.FetchSingleEntry(
                    RootDse.DefaultNamingContext,
                    true,
                    "masteredBy"
                );
            }

            return defaultNamingContext;
        }
    }

    private string SitesDN
    {
        // The configuration naming context is shared by the whole forest, so searches under Sites
        // see servers of every domain in the forest.
        get { return "cn=Sites" + "," + RootDse.ConfigurationNamingContext; }
    }

    private string PartitionsDN
    {
        get { return "cn=Partitions" + "," + RootDse.ConfigurationNamingContext; }
    }

    private string SystemDN
    {
        // Sits under the domain naming context, so only trusts of this connection's own domain are
        // found here.
        get { return "cn=System" + "," + RootDse.DefaultNamingContext; }
    }

    public List<string> FetchDomainDCDnsNames()
    {
        string[] domainControllersDsaDNs = LdapSearchHelper.GetTextValues(
            DefaultNamingContext,
            "masteredBy",
            false
        );

        // A null or empty masteredBy gives an empty list without running the server search.
        if ((domainControllersDsaDNs == null) || (domainControllersDsaDNs.Length == 0))
        {
            return new List<string>();
        }

        return FetchServerDnsNames(domainControllersDsaDNs);
    }

    public List<string> FetchForestGlobalCatalogDnsNames()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("(&");
        sb.Append(FilterBuilder.Create("objectCategory", "nTDSDSA"));
        // Bit 1 of NTDS Settings options marks a global catalog server.
        sb.Append(FilterBuilder.CreateBitAndMatch("options", 1));
        sb.Append(")");

        // Searches the full subtree because NTDS Settings objects sit several levels below Sites,
        // under each site and server.
        SearchResultEntryCollection entries = searchHelper.FetchSubtree(
            SitesDN,
            sb.ToString(),
            true,
            "distinguishedName"
        );

        List<string> dsaDNs = new List<string>(entries.Count);

        foreach (SearchResultEntry entry in entries)
        {
            string dsaDn = LdapSearchHelper.GetTextValue(entry, "distinguishedName", false);

            // Entries lacking distinguishedName are dropped; if none remain, FetchServerDnsNames
            // returns an empty list.
            if (dsaDn != null)
            {
                dsaDNs.Add(dsaDn);
            }
        }

        return FetchServerDnsNames(dsaDNs);
    }

    public List<string> FetchDomainNames()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("(&");
        sb.Append(FilterBuilder.Create("objectCategory", "crossRef"));
        // systemFlags bits 1 and 2 together select crossRefs of domain naming contexts, leaving
        // out other partitions.
        sb.Append(FilterBuilder.CreateBitAndMatch("systemFlags", 3));
        sb.Append(")");

        // Only direct children are searched because crossRef objects are immediate children of the
        // Partitions container.
        SearchResultEntryCollection entries = searchHelper.FetchOneLevelChildren(
            PartitionsDN,
            sb.ToString(),
            true,
            "dnsRoot"
        );

        List<string> domainDnsNames = new List<string>(entries.Count);

        foreach (SearchResultEntry entry in entries)
        {
            string dnsRoot = LdapSearchHelper.GetTextValue(entry, "dnsRoot", false);

            // CrossRefs without dnsRoot are skipped, so the list can be shorter than the number of
            // matching entries.
            if (dnsRoot != null)
            {
                domainDnsNames.Add(dnsRoot);
            }
        }

        return domainDnsNames;
    }

    public List<TrustedRelation> FetchTrustedRelations()
    {
        string filter = FilterBuilder.Create("objectCategory", "trustedDomain");
        string[] wantedAttributes = new string[]
        {
            "trustPartner",
            "trustType",
            "trustDirection",
            "trustAttributes"
        };

        // Trusted domain objects are direct children of System, so a one-level search is enough.
        SearchResultEntryCollection relationEntries = searchHelper.FetchOneLevelChildren(
            SystemDN,
            filter,
            false,
            wantedAttributes
        );

        if (relationEntries.Count == 0)
        {
            return new List<TrustedRelation>();
        }

        List<TrustedRelation> result = new List<TrustedRelation>(relationEntries.Count);

        foreach (SearchResultEntry resultEntry in relationEntries)
        {
            TrustedRelation trustedRelation = BuildTrustedRelation(resultEntry);
            result.Add(trustedRelation);
        }

        return result;
    }

    public string[] FetchCustomUpnSuffixes()
    {
        // Case is ignored so that the forest name and a configured suffix that differ only in case
        // are returned once.
        HashSet<string> suffixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        string forestName = ForestName;
        // The forest name is added as a suffix only for child domains; e.g. a.corp.com under
        // forest corp.com adds corp.com.
        if (DomainName.EndsWith("." + forestName, StringComparison.OrdinalIgnoreCase))
        {
            suffixes.Add(forestName);
        }

        SearchResultEntry partitionsEntry = searchHelper.FetchSingleEntry(
            PartitionsDN,
            false,
            "uPNSuffixes"
        );
        // Without a Partitions entry, the result holds only the forest name, and only when it was
        // added above; otherwise it is empty.
        if (partitionsEntry is null)
        {
            return suffixes.ToArray();
        }

        suffixes.UnionWith(
            LdapSearchHelper.GetTextValues(partitionsEntry, "uPNSuffixes", false) ?? []
        );

        return suffixes.ToArray();
    }

    public ADM_FOREST_FUNCTIONAL_LEVEL_ENUM FetchForestFunctionalLevel()
    {
        return MsDsBehaviorVersionConverter.ConvertToForestFunctionalLevel((MsDsBehaviorVersion)RootDse.ForestFunctionality);
    }

    private static TrustedRelation BuildTrustedRelation(SearchResultEntry searchResultEntry)
    {
        string partner = LdapSearchHelper.GetTextValue(searchResultEntry, "trustPartner", true);

        // All four trust attributes are read as required, so an entry missing one fails here
        // instead of giving a partial relation.
        int typeAsInt = LdapSearchHelper.GetIntValue(searchResultEntry, "trustType", true);
        // The enum casts do not validate, so an unknown numeric value passes through as an
        // undefined enum member.
        TrustType trustType = (TrustType)typeAsInt;

        int directionAsInt = LdapSearchHelper.GetIntValue(searchResultEntry, "trustDirection", true);
        TrustDirection trustDirection = (TrustDirection)directionAsInt;

        int attributesAsInt = LdapSearchHelper.GetIntValue(
            searchResultEntry,
            "trustAttributes",
            true
        );
        TrustAttributes attributes = (TrustAttributes)attributesAsInt;

        return new TrustedRelation(partner, trustType, trustDirection, attributes);
    }

    private List<string> FetchServerDnsNames(ICollection<string> domainControllersDsaDNs)
    {
        // This guard matters: with no DNs the filter would have only the objectCategory clause and
        // would match every server object under Sites.
        if (domainControllersDsaDNs.Count == 0)
        {
            return new List<string>(0);
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("(&");
        sb.Append(FilterBuilder.Create("objectCategory", "server"));

        // A single DN needs no OR group; several are wrapped in (|...) so any one may match.
        if (domainControllersDsaDNs.Count > 1)
        {
            sb.Append("(|");
        }

        // With two DSA DNs the filter becomes the objectCategory clause followed by an OR group of
        // two distinguishedName clauses, all inside the outer AND.
        foreach (string dsaDN in domainControllersDsaDNs)
        {
            // The server object is the parent of its NTDS Settings object, e.g. CN=NTDS
            // Settings,CN=DC1,... gives CN=DC1,....
            string serverDN = new DN(dsaDN).Parent.ToString();
            sb.Append(FilterBuilder.Create("distinguishedName", serverDN));
        }

        if (domainControllersDsaDNs.Count > 1)
        {
            sb.Append(")");
        }

        // Closes the outer AND opened at the start.
        sb.Append(")");

        SearchResultEntryCollection entries = searchHelper.FetchSubtree(
            SitesDN,
            sb.ToString(),
            true,
            "dnsHostName"
        );

        // Servers without dnsHostName are skipped, so the result can hold fewer names than DSA DNs
        // passed in.
        List<string> dnsNames = new List<string>(domainControllersDsaDNs.Count);

        foreach (SearchResultEntry entry in entries)
        {
            string dnsName = LdapSearchHelper.GetTextValue(entry, "dnsHostName", false);

            if (dnsName != null)
            {
                dnsNames.Add(dnsName);
            }
        }

        // Names are returned in search result order, which need not match the order of the DSA DNs
        // passed in.
        return dnsNames;
    }
}
