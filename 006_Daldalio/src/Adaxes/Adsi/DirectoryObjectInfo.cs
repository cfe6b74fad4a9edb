/*
 * Maps a directory object's DN to the partition (naming context) that holds it, and from that
 * partition to a domain name, a parent DN, the partition root or a server to send requests to. A
 * static cache of partitions, grouped case-insensitively by DNS root, is built on first use. It is
 * filled from the namingContexts of the backend server's RootDSE, from the naming contexts of each
 * managed forest and its domains, and from application partitions read from one domain controller
 * per forest. After the first build, a one-shot timer rebuilds the cache three minutes after each
 * refresh ends, and managed-domain registration or status changes rebuild it at once. Lookups find
 * candidates by the domain name derived from the DN and keep the longest matching suffix.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Threading;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;
namespace Daldalio.Adaxes.Adsi
{
	internal static class DirectoryObjectInfo
	{
		/// <summary>
		/// Interval of the refresh timer: three minutes, passed to the timer as 180000
		/// milliseconds.
		/// </summary>
		private static readonly System.TimeSpan refreshTimeout = new System.TimeSpan(0, 3, 0);
		/// <summary>
		/// Guards only the first build of the cache in Partitions; later refreshes swap the
		/// dictionary without taking this lock.
		/// </summary>
		private static readonly object syncRoot = new object();
		/// <summary>
		/// Partitions grouped by DNS root. Domain partitions use the domain name, configuration and
		/// schema partitions the forest name, and RootDSE naming contexts the empty string.
		/// RefreshPartitions replaces the whole dictionary rather than editing it in place.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>> partitions;
		/// <summary>
		/// One-shot timer; its Elapsed handler re-enables it, so a refresh starts only after the
		/// previous one has finished.
		/// </summary>
		private static System.Timers.Timer refreshPartitionsTimer;
		/// <summary>
		/// Double-checked lazy initialisation: the first caller builds the cache under syncRoot,
		/// then subscribes to managed-domain events and starts the timer, so these run once. If
		/// GetPartitions throws, the field stays null and the exception propagates, so the next
		/// access tries again.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>> Partitions
		{
			get
			{
				if (Daldalio.Adaxes.Adsi.DirectoryObjectInfo.partitions == null)
				{
					lock (Daldalio.Adaxes.Adsi.DirectoryObjectInfo.syncRoot)
					{
						if (Daldalio.Adaxes.Adsi.DirectoryObjectInfo.partitions == null)
						{
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.partitions = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetPartitions();
							ManagedDomainServices.Registration += Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ManagedDomain_Registration;
							ManagedDomainServices.StatusChanged += Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ManagedDomain_StatusChanged;
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.refreshPartitionsTimer = new System.Timers.Timer(Daldalio.Adaxes.Adsi.DirectoryObjectInfo.refreshTimeout.TotalMilliseconds);
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.refreshPartitionsTimer.Elapsed += Daldalio.Adaxes.Adsi.DirectoryObjectInfo.RefreshPartitionsTimer_Elapsed;
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.refreshPartitionsTimer.AutoReset = false;
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.refreshPartitionsTimer.Enabled = true;
						}
					}
				}
				return Daldalio.Adaxes.Adsi.DirectoryObjectInfo.partitions;
			}
		}
		/// <summary>
		/// Returns the DNS name of the domain that owns the object. When no cached partition
		/// matches, the name is derived from the DN itself. An application partition answers with
		/// its security reference domain rather than its own DNS root. Any other partition answers
		/// with its DnsRoot, which is empty for entries taken only from RootDSE.
		/// </summary>
		public static string GetObjectDomain(Daldalio.Adaxes.Ldap.DN objectDN)
		{
			if (null == objectDN)
			{
				throw new System.ArgumentNullException("objectDN");
			}
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition objectPartition = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetObjectPartition(objectDN);
			if (objectPartition == null)
			{
				return Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(objectDN);
			}
			if (objectPartition.GetType() == typeof(Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition))
			{
				return ((Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition)objectPartition).SecurityReferenceDomain;
			}
			return objectPartition.DnsRoot;
		}
		/// <summary>
		/// Accepts any path kind. Paths other than DN, server root or namespace root are first
		/// resolved through AdmObjectLocator. A DN path then goes through the DN overload. A server
		/// or namespace root yields the domain name from that server's RootDSE when it is Active
		/// Directory, and an empty string for any other server kind.
		/// </summary>
		public static string GetObjectDomain(AdsPath objectPath)
		{
			if (null == objectPath)
			{
				throw new System.ArgumentNullException("objectPath");
			}
			AdsPath path;
			if (objectPath.PathType != AdsPathType.DN && objectPath.PathType != AdsPathType.ServerRoot && objectPath.PathType != AdsPathType.NamespaceRoot)
			{
				path = Daldalio.Adaxes.Adsi.AdmObjectLocator.Locate(objectPath, null, false, null).AdsPath;
			}
			else
			{
				path = objectPath;
			}
			if (path.PathType == AdsPathType.DN)
			{
				return Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetObjectDomain(new Daldalio.Adaxes.Ldap.DN(path.DN));
			}
			NtdsServerInfo serverInfo = ServerInfoFactory.GetServerInfo(path.Server);
			if (serverInfo.RootDse.ServerKind == NtdsServerKind.ActiveDirectory)
			{
				return serverInfo.RootDse.DomainName;
			}
			return string.Empty;
		}
		/// <summary>
		/// Same as DN.Parent except at a partition root: for the DN of a cached naming context
		/// itself, it returns null instead of the DN one level up.
		/// </summary>
		public static Daldalio.Adaxes.Ldap.DN GetObjectParent(Daldalio.Adaxes.Ldap.DN objectDN)
		{
			if (null == objectDN)
			{
				throw new System.ArgumentNullException("objectDN");
			}
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition objectPartition = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetObjectPartition(objectDN);
			if (objectPartition == null)
			{
				return objectDN.Parent;
			}
			if (objectPartition.DN.Equals(objectDN))
			{
				return null;
			}
			return objectDN.Parent;
		}
		/// <summary>
		/// Returns the DN of the innermost cached partition containing the object. Returns null
		/// when the cache has nothing for the object's domain or no partition DN is a suffix of it.
		/// </summary>
		public static Daldalio.Adaxes.Ldap.DN GetObjectPartitionDN(Daldalio.Adaxes.Ldap.DN objectDN)
		{
			if (null == objectDN)
			{
				throw new System.ArgumentNullException("objectDN");
			}
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition objectPartition = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetObjectPartition(objectDN);
			if (objectPartition == null)
			{
				return null;
			}
			return objectPartition.DN;
		}
		/// <summary>
		/// Picks the server for the object's partition, or null when no partition matches. Entries
		/// with an empty DnsRoot go to the backend server. A partition whose DnsRoot is a managed
		/// domain in the Operating state is addressed by that domain name. Otherwise the replica
		/// list decides: null when it is empty, the single entry when there is one, and the host
		/// chosen by Pinger when there are several.
		/// </summary>
		public static string GetObjectReplicaServerName(Daldalio.Adaxes.Ldap.DN objectDN)
		{
			if (null == objectDN)
			{
				throw new System.ArgumentNullException("objectDN");
			}
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition objectPartition = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetObjectPartition(objectDN);
			if (objectPartition == null)
			{
				return null;
			}
			if (objectPartition.DnsRoot.Length == 0)
			{
				return BackendInfo.Current.Server;
			}
			Daldalio.Adaxes.Directory.Configuration.ManagedDomain managedDomain;
			if (ManagedDomainServices.TryGetManagedDomain(objectPartition.DnsRoot, out managedDomain) && managedDomain.Status == Daldalio.Adaxes.Directory.Configuration.ManagedDomainStatus.Operating)
			{
				return objectPartition.DnsRoot;
			}
			if (objectPartition.ReplicaServerNames.Count == 0)
			{
				return null;
			}
			if (objectPartition.ReplicaServerNames.Count == 1)
			{
				return objectPartition.ReplicaServerNames[0];
			}
			return Pinger.Instance.GetBestHost<string>(objectPartition.ReplicaServerNames, delegate(string serverName)
			{
				return serverName;
			});
		}
		/// <summary>
		/// Touching Partitions here triggers the lazy first build. Among the partitions stored
		/// under the derived domain name, this keeps the one whose DN string is the longest
		/// case-insensitive suffix of the object's DN. For example, if the list holds DC=a,DC=b and
		/// DC=c,DC=a,DC=b, then CN=x,DC=c,DC=a,DC=b matches both and the longer one is kept.
		/// </summary>
		private static Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition GetObjectPartition(Daldalio.Adaxes.Ldap.DN objectDN)
		{
			string objectDomain = Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(objectDN);
			System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition> directoryPartitions;
			if (!Daldalio.Adaxes.Adsi.DirectoryObjectInfo.Partitions.TryGetValue(objectDomain, out directoryPartitions))
			{
				return null;
			}
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition directoryPartition = null;
			string objectDN2 = objectDN.ToString();
			for (int i = 0; i < directoryPartitions.Count; i++)
			{
				if (objectDN2.EndsWith(directoryPartitions[i].NormalizedDN, System.StringComparison.OrdinalIgnoreCase) && (directoryPartition == null || directoryPartitions[i].NormalizedDN.Length > directoryPartition.NormalizedDN.Length))
				{
					directoryPartition = directoryPartitions[i];
				}
			}
			return directoryPartition;
		}
		/// <summary>
		/// Runs on a timer thread; the finally re-arms the one-shot timer even if the refresh
		/// throws, so periodic refreshing continues.
		/// </summary>
		private static void RefreshPartitionsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				Daldalio.Adaxes.Adsi.DirectoryObjectInfo.RefreshPartitions();
			}
			finally
			{
				Daldalio.Adaxes.Adsi.DirectoryObjectInfo.refreshPartitionsTimer.Enabled = true;
			}
		}
		/// <summary>
		/// Builds a complete new cache and publishes it with one atomic reference swap, so readers
		/// get either the old or the new dictionary, never a half-built one. If building fails, the
		/// error is logged as a background-thread error and the old cache stays in use.
		/// </summary>
		private static void RefreshPartitions()
		{
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>> value;
			try
			{
				value = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.GetPartitions();
			}
			catch (System.Exception innerException)
			{
				BackgroundThreadException ex = new BackgroundThreadException(AdsiStrings.ErrorUpdatePartitionCache, innerException);
				Logger.Log(MessageType.Error, ex);
				return;
			}
			Interlocked.CompareExchange<Dictionary<string, List<DirectoryObjectInfo.DirectoryPartition>>>(ref Daldalio.Adaxes.Adsi.DirectoryObjectInfo.partitions, value, Daldalio.Adaxes.Adsi.DirectoryObjectInfo.partitions);
		}
		/// <summary>
		/// Builds the cache from three sources in this order. First come the naming contexts listed
		/// in the backend server's RootDSE, under an empty DNS root. Then, per managed forest, come
		/// the default naming context of each usable domain and, from the first Operating domain,
		/// the forest's configuration and schema partitions. Last come the application partitions
		/// read from one domain controller of that forest.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>> GetPartitions()
		{
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>> dictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>>(System.StringComparer.OrdinalIgnoreCase);
			// Binds to the backend server's RootDSE, loading only namingContexts.
			IAdmObject rootDSE = Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(new Daldalio.Adaxes.Adsi.AdsPath(Daldalio.Adaxes.Backend.BackendInfo.Current.Server, "RootDSE"), null, false, new string[]
			{
				"namingContexts"
			});
			string[] array = null;
			// A COM error while reading namingContexts is swallowed, and this step then adds
			// nothing.
			try
			{
				array = AdsiConvert.ToArray<string>(((Daldalio.Adaxes.Interop.Adsi.IADs)rootDSE).GetEx("namingContexts"));
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			if (array != null)
			{
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					string text = array2[i];
					// The empty DnsRoot marks these entries; GetObjectReplicaServerName sends
					// requests for them to the backend server.
					Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition directoryPartition = new Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition(string.Empty, new Daldalio.Adaxes.Ldap.DN(text));
					Daldalio.Adaxes.Adsi.DirectoryObjectInfo.AddDirectoryPartition(dictionary, directoryPartition);
				}
			}
			foreach (Daldalio.Adaxes.Directory.Configuration.ManagedForest current in Daldalio.Adaxes.Directory.Configuration.ManagedDomainServices.AllManagedForests)
			{
				// Domain controllers of this forest's Operating domains whose RootDse reports a
				// functionality level other than Windows2000; one of them is queried for
				// application partitions.
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
				Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition configurationPartition = null;
				Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition schemaPartition = null;
				foreach (Daldalio.Adaxes.Directory.Configuration.ManagedDomain current2 in current.Domains)
				{
					// Skips a domain while it is WaitingForInitialization, or when it is Inactive
					// and has no default naming context.
					if (current2.Status != Daldalio.Adaxes.Directory.Configuration.ManagedDomainStatus.WaitingForInitialization && (current2.Status != Daldalio.Adaxes.Directory.Configuration.ManagedDomainStatus.Inactive || current2.DefaultNamingContext != null))
					{
						// A COM error skips the remaining steps for this domain only; entries
						// already added stay.
						try
						{
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.AddDirectoryPartition(dictionary, new Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition(current2.Name, new Daldalio.Adaxes.Ldap.DN(current2.DefaultNamingContext)));
							if (current2.Status == Daldalio.Adaxes.Directory.Configuration.ManagedDomainStatus.Operating)
							{
								// Configuration and schema partitions are created once per forest,
								// from the first Operating domain. Every Operating domain's name
								// is then added as a replica server for both.
								if (configurationPartition == null)
								{
									configurationPartition = new Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition(current.Name, new Daldalio.Adaxes.Ldap.DN(current2.ConfigurationNamingContext));
									Daldalio.Adaxes.Adsi.DirectoryObjectInfo.AddDirectoryPartition(dictionary, configurationPartition);
								}
								if (schemaPartition == null)
								{
									schemaPartition = new Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition(current.Name, new Daldalio.Adaxes.Ldap.DN(current2.SchemaNamingContext));
									Daldalio.Adaxes.Adsi.DirectoryObjectInfo.AddDirectoryPartition(dictionary, schemaPartition);
								}
								configurationPartition.ReplicaServerNames.Add(current2.Name);
								schemaPartition.ReplicaServerNames.Add(current2.Name);
								string[] domainControllers = current2.InfrastructureInfo.DomainControllers;
								for (int i = 0; i < domainControllers.Length; i++)
								{
									string dn = domainControllers[i];
									// A domain controller whose server info fails with a COM error
									// is left out.
									try
									{
										if (Daldalio.Adaxes.Directory.ServerInfoFactory.GetServerInfo(dn).RootDse.DomainControllerFunctionality != Daldalio.Adaxes.Directory.ServerInfo.ForestLevel.Windows2000)
										{
											list.Add(dn);
										}
									}
									catch (System.Runtime.InteropServices.COMException)
									{
									}
								}
							}
						}
						catch (System.Runtime.InteropServices.COMException)
						{
						}
					}
				}
				// With no eligible domain controller, the forest gets no application partitions.
				if (list.Count != 0)
				{
					string serverName;
					if (list.Count == 1)
					{
						serverName = list[0];
					}
					else
					{
						// Pinger chooses among several candidates; if it returns null, the first
						// candidate is used.
						serverName = Pinger.Instance.GetBestHost<string>(list, delegate(string hostName)
						{
							return hostName;
						});
						if (serverName == null)
						{
							serverName = list[0];
						}
					}
					// Any failure while reading application partitions is swallowed, so the forest
					// keeps its domain, configuration and schema entries.
					try
					{
						System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition> applicationPartitions = Daldalio.Adaxes.Adsi.DirectoryObjectInfo.FindApplicationPartitions(serverName);
						using (System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition>.Enumerator enumerator3 = applicationPartitions.GetEnumerator())
						{
							while (enumerator3.MoveNext())
							{
								Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition partition = enumerator3.Current;
								Daldalio.Adaxes.Adsi.DirectoryObjectInfo.AddDirectoryPartition(dictionary, partition);
							}
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
			return dictionary;
		}
		/// <summary>
		/// Appends the partition to the list for its DnsRoot, creating the list on first use;
		/// nothing checks for duplicates.
		/// </summary>
		private static void AddDirectoryPartition(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>> map, Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition partition)
		{
			System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition> list;
			if (!map.TryGetValue(partition.DnsRoot, out list))
			{
				list = new System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition>();
				map.Add(partition.DnsRoot, list);
			}
			list.Add(partition);
		}
		/// <summary>
		/// Queries one server in two passes. The first pass lists crossRef objects directly under
		/// CN=Partitions of the configuration naming context, filtered by a bitwise match of
		/// systemFlags against 5. It keeps those that have dnsRoot, nCName and
		/// msDS-SDReferenceDomain, and notes the parent DN of each msDS-NC-Replica-Locations value.
		/// The second pass searches CN=Sites for server objects with those DNs; their dnsHostName
		/// values become the replica server names.
		/// </summary>
		private static System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition> FindApplicationPartitions(string serverName)
		{
			NtdsServerInfo serverInfo = ServerInfoFactory.GetServerInfo(serverName);
			Daldalio.Adaxes.Adsi.Search.DirectorySearcher directorySearcher = new Daldalio.Adaxes.Adsi.Search.DirectorySearcher(null, false);
			Daldalio.Adaxes.Ldap.DN dn = new Daldalio.Adaxes.Ldap.DN(serverInfo.RootDse.ConfigurationNamingContext);
			dn.AddLeaf(new Rdn("cn", "Partitions"));
			directorySearcher.SearchParameters.BaseObjectPath = new Daldalio.Adaxes.Adsi.AdsPath(serverName, dn.ToString());
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append("(&");
			stringBuilder.Append(FilterBuilder.Create("objectCategory", new object[]
			{
				"crossRef"
			}));
			stringBuilder.Append(FilterBuilder.CreateBitAndMatch("systemFlags", 5));
			stringBuilder.Append(")");
			directorySearcher.SearchParameters.Filter = stringBuilder.ToString();
			directorySearcher.SearchParameters.PageSize = Daldalio.Adaxes.Adsi.Utils.AdsiHelper.GetServerMaxPageSize(serverInfo);
			directorySearcher.SearchParameters.PropertiesToLoad.Add("nCName");
			directorySearcher.SearchParameters.PropertiesToLoad.Add("dnsRoot");
			directorySearcher.SearchParameters.PropertiesToLoad.Add("msDS-NC-Replica-Locations");
			directorySearcher.SearchParameters.PropertiesToLoad.Add("msDS-SDReferenceDomain");
			directorySearcher.SearchParameters.ReferralChasing = Daldalio.Adaxes.Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			directorySearcher.SearchParameters.SearchScope = Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			// Each partition found, paired with the parent DNs of its replica locations in the
			// order they were read.
			System.Collections.Generic.Dictionary<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition, System.Collections.Generic.List<Daldalio.Adaxes.Ldap.DN>> dictionary = new System.Collections.Generic.Dictionary<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition, System.Collections.Generic.List<Daldalio.Adaxes.Ldap.DN>>();
			// Distinct parent DNs across all partitions; each value stays null until the Sites
			// search supplies a host name.
			System.Collections.Generic.Dictionary<Daldalio.Adaxes.Ldap.DN, string> dictionary2 = new System.Collections.Generic.Dictionary<Daldalio.Adaxes.Ldap.DN, string>();
			foreach (AdmSearchResult current in directorySearcher)
			{
				if (current.Properties.Contains("dnsRoot"))
				{
					string dnsRoot = (string)current.Properties["dnsRoot"].Values[0];
					if (current.Properties.Contains("nCName"))
					{
						Daldalio.Adaxes.Ldap.DN nCName = new Daldalio.Adaxes.Ldap.DN((string)current.Properties["nCName"].Values[0]);
						if (current.Properties.Contains("msDS-SDReferenceDomain"))
						{
							string text = (string)current.Properties["msDS-SDReferenceDomain"].Values[0];
							// Stores the reference domain as a DNS name derived from its DN;
							// GetObjectDomain returns this name for objects in the partition.
							text = Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(new Daldalio.Adaxes.Ldap.DN(text));
							Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition key = new Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition(dnsRoot, nCName, text);
							System.Collections.Generic.List<Daldalio.Adaxes.Ldap.DN> list = new System.Collections.Generic.List<Daldalio.Adaxes.Ldap.DN>();
							if (current.Properties.Contains("msDS-NC-Replica-Locations"))
							{
								foreach (object current2 in current.Properties["msDS-NC-Replica-Locations"].Values)
								{
									Daldalio.Adaxes.Ldap.DN dn2 = new Daldalio.Adaxes.Ldap.DN((string)current2);
									// The parent DN of each location is what the later Sites
									// search matches against server objects.
									Daldalio.Adaxes.Ldap.DN parent = dn2.Parent;
									if (!dictionary2.ContainsKey(parent))
									{
										dictionary2.Add(parent, null);
									}
									list.Add(parent);
								}
							}
							dictionary.Add(key, list);
						}
					}
				}
			}
			if (dictionary2.Count > 0)
			{
				directorySearcher = new Daldalio.Adaxes.Adsi.Search.DirectorySearcher(null, false);
				Daldalio.Adaxes.Ldap.DN dn3 = new Daldalio.Adaxes.Ldap.DN(serverInfo.RootDse.ConfigurationNamingContext);
				dn3.AddLeaf(new Rdn("cn", "Sites"));
				directorySearcher.SearchParameters.BaseObjectPath = new Daldalio.Adaxes.Adsi.AdsPath(serverName, dn3.ToString());
				stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append("(&");
				stringBuilder.Append(FilterBuilder.Create("objectCategory", new object[]
				{
					"server"
				}));
				// The OR group is added only for two or more DNs: two give
				// (&<category>(|<dn1><dn2>)), while one gives (&<category><dn1>).
				if (dictionary2.Count > 1)
				{
					stringBuilder.Append("(|");
				}
				foreach (System.Collections.Generic.KeyValuePair<Daldalio.Adaxes.Ldap.DN, string> current3 in dictionary2)
				{
					stringBuilder.Append(FilterBuilder.Create("distinguishedName", new object[]
					{
						current3.Key.ToString()
					}));
				}
				if (dictionary2.Count > 1)
				{
					stringBuilder.Append(")");
				}
				stringBuilder.Append(")");
				directorySearcher.SearchParameters.Filter = stringBuilder.ToString();
				directorySearcher.SearchParameters.PageSize = Daldalio.Adaxes.Adsi.Utils.AdsiHelper.GetServerMaxPageSize(serverInfo);
				directorySearcher.SearchParameters.PropertiesToLoad.Add("dnsHostName");
				directorySearcher.SearchParameters.ReferralChasing = Daldalio.Adaxes.Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
				directorySearcher.SearchParameters.SearchScope = Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				foreach (AdmSearchResult current4 in directorySearcher)
				{
					// The server's DN, taken from the result path, keys into the DN map. Results
					// without dnsHostName leave their entry null.
					Daldalio.Adaxes.Ldap.DN key2 = new Daldalio.Adaxes.Ldap.DN(current4.AdsPath.DN);
					if (current4.Properties.Contains("dnsHostName"))
					{
						string text2 = (string)current4.Properties["dnsHostName"].Values[0];
						dictionary2[key2] = text2;
					}
				}
				foreach (System.Collections.Generic.KeyValuePair<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition, System.Collections.Generic.List<Daldalio.Adaxes.Ldap.DN>> current5 in dictionary)
				{
					foreach (Daldalio.Adaxes.Ldap.DN current6 in current5.Value)
					{
						string text3;
						// Replicas whose server was not found, or had no host name, are skipped,
						// so a partition can end up with no replica servers.
						if (dictionary2.TryGetValue(current6, out text3) && text3 != null)
						{
							current5.Key.ReplicaServerNames.Add(text3);
						}
					}
				}
			}
			return new System.Collections.Generic.List<Daldalio.Adaxes.Adsi.DirectoryObjectInfo.ApplicationDirectoryPartition>(dictionary.Keys);
		}
		/// <summary>
		/// A managed-domain status change rebuilds the cache synchronously on the thread that
		/// raised the event.
		/// </summary>
		private static void ManagedDomain_StatusChanged(object sender, Daldalio.Adaxes.Directory.Configuration.ManagedDomainStatusEventArgs e)
		{
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.RefreshPartitions();
		}
		/// <summary>
		/// A managed-domain registration rebuilds the cache synchronously on the thread that raised
		/// the event.
		/// </summary>
		private static void ManagedDomain_Registration(object sender, Daldalio.Adaxes.Directory.Configuration.ManagedDomainRegistrationEventArgs e)
		{
			Daldalio.Adaxes.Adsi.DirectoryObjectInfo.RefreshPartitions();
		}
		/// <summary>
		/// Fixed after construction except ReplicaServerNames, which GetPartitions and
		/// FindApplicationPartitions fill while building the cache.
		/// </summary>
		private class DirectoryPartition
		{
			private readonly Daldalio.Adaxes.Ldap.DN dn;
			private readonly string dnsRoot;
			private readonly string normalizedDN;
			private readonly System.Collections.Generic.List<string> replicaServerNames;
			public System.Collections.Generic.List<string> ReplicaServerNames
			{
				get
				{
					return this.replicaServerNames;
				}
			}
			public string DnsRoot
			{
				get
				{
					return this.dnsRoot;
				}
			}
			public Daldalio.Adaxes.Ldap.DN DN
			{
				get
				{
					return this.dn;
				}
			}
			public string NormalizedDN
			{
				get
				{
					return this.normalizedDN;
				}
			}
			public DirectoryPartition(string dnsRoot, Daldalio.Adaxes.Ldap.DN dn)
			{
				this.dnsRoot = dnsRoot;
				this.dn = dn;
				// The DN string is computed once for the suffix comparison in GetObjectPartition.
				this.normalizedDN = dn.ToString();
				this.replicaServerNames = new System.Collections.Generic.List<string>();
			}
		}
		/// <summary>
		/// A partition found through a crossRef object; it also carries the DNS name derived from
		/// its msDS-SDReferenceDomain.
		/// </summary>
		private class ApplicationDirectoryPartition : Daldalio.Adaxes.Adsi.DirectoryObjectInfo.DirectoryPartition
		{
			private readonly string securityReferenceDomain;
			public string SecurityReferenceDomain
			{
				get
				{
					return this.securityReferenceDomain;
				}
			}
			public ApplicationDirectoryPartition(string dnsRoot, Daldalio.Adaxes.Ldap.DN dn, string securityReferenceDomain) : base(dnsRoot, dn)
			{
				this.securityReferenceDomain = securityReferenceDomain;
			}
		}
	}
}
