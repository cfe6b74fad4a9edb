/*
 * Represents a managed on-premises forest and builds its list of directory partitions.
 * GetPartitions adds one domain partition per usable managed domain and then adds configuration
 * and schema partitions, whose replica servers are the operating domains. It then picks a
 * reachable host with GetBestHost and asks FindApplicationPartitions for application partitions.
 * That lookup runs two LDAP searches: first for crossRef objects, then for the server objects that
 * host their replicas, so it can attach DNS host names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration;

internal class OnPremiseManagedForest : ManagedForest
{
	private readonly OnPremiseForestInfrastructureInfo infrastructureInfo;

	public override IList<string> AllDomainNames => infrastructureInfo.DomainNames;

	public override DirectoryType DirectoryType => DirectoryType.OnPremise;

	/// <summary>
	/// Reads the flag from the first managed domain only, so the forest must have at least one
	/// managed domain.
	/// </summary>
	public bool ExchangeInstalled => ((OnPremiseManagedDomain)Daldalio.Adaxes.Utils.CollectionExtensions.FirstOrDefault(ManagedDomains)).ExchangeInstalled;

	public OnPremiseForestInfrastructureInfo InfrastructureInfo => infrastructureInfo;

	public OnPremiseManagedForest(OnPremiseForestDirectoryInfo forestInfo)
		: base(forestInfo)
	{
		infrastructureInfo = forestInfo.InfrastructureInfo;
	}

	/// <summary>
	/// The first search lists crossRef objects one level under CN=Partitions; replica locations are
	/// collected as server DNs mapped to a null host name. A second search, run only when such DNs
	/// exist, fills in each server's dnsHostName, and then every partition gets the host names of
	/// its replicas.
	/// </summary>
	private static List<ApplicationDirectoryPartition> FindApplicationPartitions(string server)
	{
		NtdsServerInfo serverInfo = ServerInfoFactory.GetOnPremiseServerInfo(server);
		DN partitionsDn = new DN(serverInfo.RootDse.ConfigurationNamingContext);
		partitionsDn.AddLeaf(new Rdn("cn", "Partitions"));
		StringBuilder filter = new StringBuilder();
		filter.Append("(&");
		filter.Append(FilterBuilder.Create("objectCategory", "crossRef"));
		// Bitwise-AND match: a crossRef qualifies only when its systemFlags contain both bits 1
		// and 4 (5 = 1 | 4).
		filter.Append(FilterBuilder.CreateBitAndMatch("systemFlags", 5));
		filter.Append(")");
		AdsPath path = new AdsPath(server, partitionsDn.ToString());
		DirectorySearcher directorySearcher = DirectorySearcherBuilder.Default(path).Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL).AddPropertiesToLoad("nCName", "dnsRoot", "msDS-NC-Replica-Locations", "msDS-SDReferenceDomain")
			.Criteria(Criteria.Criteria.CreateAdvanced(filter.ToString(), "*"))
			.Build();
		Dictionary<ApplicationDirectoryPartition, List<DN>> partitions = new Dictionary<ApplicationDirectoryPartition, List<DN>>();
		Dictionary<DN, string> replicaServers = new Dictionary<DN, string>();
		foreach (AdmSearchResult result in directorySearcher)
		{
			// Entries without dnsRoot, nCName or msDS-SDReferenceDomain are skipped and never
			// become partitions.
			if (result.Properties.Contains("dnsRoot"))
			{
				string dnsRoot = (string)result.Properties["dnsRoot"].Values[0];
				if (!result.Properties.Contains("nCName"))
				{
					continue;
				}
				DN namingContext = new DN((string)result.Properties["nCName"].Values[0]);
				if (result.Properties.Contains("msDS-SDReferenceDomain"))
				{
					string domainDN = (string)result.Properties["msDS-SDReferenceDomain"].Values[0];
					// Reduces the reference domain's DN to a domain name, which the partition
					// stores.
					domainDN = Transform.ExtractDomainNameFromDN(new DN(domainDN));
					ApplicationDirectoryPartition partition = new ApplicationDirectoryPartition(dnsRoot, namingContext, domainDN);
					List<DN> replicaLocations = new List<DN>();
					if (result.Properties.Contains("msDS-NC-Replica-Locations"))
					{
						var locations = result.Properties["msDS-NC-Replica-Locations"].Values;
						foreach (object location in locations)
						{
							// Each replica location is an NTDS Settings DN; its parent is the
							// server object, e.g. "CN=NTDS Settings,CN=DC1,CN=Servers,…" gives
							// "CN=DC1,CN=Servers,…".
							DN ntdsSettingsDn = new DN((string)location);
							DN serverDn = ntdsSettingsDn.Parent;
							if (!replicaServers.ContainsKey(serverDn))
							{
								replicaServers.Add(serverDn, null);
							}
							replicaLocations.Add(serverDn);
						}
					}
					partitions.Add(partition, replicaLocations);
				}
			}
		}
		if (replicaServers.Count > 0)
		{
			List<string> serverDns = new List<string>(replicaServers.Count);
			serverDns.AddRange(replicaServers.Keys.Select((DN dn) => dn.ToString()));
			DN sitesDn = new DN(serverInfo.RootDse.ConfigurationNamingContext);
			sitesDn.AddLeaf(new Rdn("cn", "Sites"));
			path = new AdsPath(server, sitesDn.ToString());
			// Searches under CN=Sites for server objects whose distinguishedName is one of the
			// collected DNs, loading only dnsHostName.
			directorySearcher = DirectorySearcherBuilder.Default(path).AddPropertiesToLoad("dnsHostName").Criteria(Criteria.Criteria.Create("distinguishedName", serverDns, "server"))
				.Build();
			foreach (AdmSearchResult serverResult in directorySearcher)
			{
				// The key is rebuilt from the result's path, so the lookup depends on this DN
				// comparing equal to the parent DN computed in the first loop.
				DN serverKey = new DN(serverResult.AdsPath.DN);
				if (serverResult.Properties.Contains("dnsHostName"))
				{
					string dnsHostName = (string)serverResult.Properties["dnsHostName"].Values[0];
					replicaServers[serverKey] = dnsHostName;
				}
			}
			foreach (KeyValuePair<ApplicationDirectoryPartition, List<DN>> entry in partitions)
			{
				foreach (DN replicaLocation in entry.Value)
				{
					// Servers not found or lacking dnsHostName keep a null host name and are left
					// out of the partition's replica list.
					if (replicaServers.TryGetValue(replicaLocation, out var hostName) && hostName != null)
					{
						entry.Key.ReplicaServerNames.Add(hostName);
					}
				}
			}
		}
		return new List<ApplicationDirectoryPartition>(partitions.Keys);
	}

	/// <summary>
	/// Skips domains still waiting for initialization and inactive domains with no known naming
	/// context. The configuration and schema partitions take their DNs from the first operating
	/// domain and are appended last, after the domain and application partitions. A COMException
	/// skips the rest of that domain's step, and any failure in the application-partition lookup is
	/// swallowed, so the other partitions are still returned.
	/// </summary>
	public override DirectoryPartition[] GetPartitions()
	{
		DirectoryPartition configurationPartition = null;
		DirectoryPartition schemaPartition = null;
		List<DirectoryPartition> partitions = new List<DirectoryPartition>();
		foreach (ManagedDomain managedDomain in ManagedDomains)
		{
			if (managedDomain.Status.IsWaitingForInit || (managedDomain.Status.IsInactive && managedDomain.DefaultNamingContext == null))
			{
				continue;
			}
			try
			{
				OnPremiseManagedDomain onPremiseDomain = (OnPremiseManagedDomain)managedDomain;
				DirectoryPartition domainPartition = new DirectoryPartition(managedDomain.Name, new DN(managedDomain.DefaultNamingContext));
				partitions.Add(domainPartition);
				if (onPremiseDomain.Status.IsOperating)
				{
					if (configurationPartition == null)
					{
						configurationPartition = new DirectoryPartition(base.Name, new DN(onPremiseDomain.ConfigurationNamingContext));
					}
					if (schemaPartition == null)
					{
						schemaPartition = new DirectoryPartition(base.Name, new DN(onPremiseDomain.SchemaNamingContext));
					}
					configurationPartition.ReplicaServerNames.Add(onPremiseDomain.Name);
					schemaPartition.ReplicaServerNames.Add(onPremiseDomain.Name);
				}
			}
			catch (COMException)
			{
			}
		}
		try
		{
			string bestHost = GetBestHost();
			if (!bestHost.IsNullOrEmpty())
			{
				List<ApplicationDirectoryPartition> applicationPartitions = FindApplicationPartitions(bestHost);
				foreach (ApplicationDirectoryPartition applicationPartition in applicationPartitions)
				{
					partitions.Add(applicationPartition);
				}
			}
		}
		catch (Exception)
		{
		}
		if (configurationPartition != null)
		{
			partitions.Add(configurationPartition);
		}
		if (schemaPartition != null)
		{
			partitions.Add(schemaPartition);
		}
		return partitions.ToArray();
	}

	/// <summary>
	/// Prefers the forest root domain when it is operating; otherwise returns the first operating
	/// managed domain, or null when none is operating.
	/// </summary>
	private string GetBestHost()
	{
		if (ManagedDomains.IsNullOrEmpty())
		{
			return null;
		}
		foreach (ManagedDomain managedDomain in ManagedDomains)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(managedDomain.Name, base.Name) && managedDomain.Status.IsOperating)
			{
				return base.Name;
			}
		}
		foreach (ManagedDomain managedDomain2 in ManagedDomains)
		{
			if (managedDomain2.Status.IsOperating)
			{
				return managedDomain2.Name;
			}
		}
		return null;
	}
}
