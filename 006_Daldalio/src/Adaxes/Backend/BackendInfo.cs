#region References

using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// The service's backend: the directory instance that holds the service's configuration, its
	/// two partitions and where each configuration container lies. There is one per process,
	/// <see cref="Instance"/> (also reached as <see cref="Current"/>), built from the
	/// "daldalio.adaxes/backendInfo" section of the configuration file.
	/// </summary>
	public sealed class BackendInfo
	{
		#region Variables

		private static readonly object syncRoot = new object();
		private static volatile BackendInfo instance;

		private readonly string server;
		private readonly NtdsDirectoryIdentifier directoryIdentifier;

		/// <summary>
		/// These are read from the backend on first use and cached for the life of the process.
		/// </summary>
		private AdamInstance adamInstance;
		private NtdsBasicInfo ntdsBasicInfo;
		private Guid? serviceInstanceId;
		private Guid? configurationSetId;
		private Guid? configurationSetImmutableId;
		private Guid? adamConfigurationSetId;

		#endregion

		#region Constructors

		private BackendInfo(string server)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(server, "server");

			this.server = server;
			this.directoryIdentifier = new NtdsDirectoryIdentifier(server);
		}

		#endregion

		#region Static properties

		/// <summary>
		/// Gets the backend of this process. It is built on first use from the configuration file.
		/// </summary>
		public static BackendInfo Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
						{
							instance = new BackendInfo(BackendInfoConfigurationSection.Instance.Server);
						}
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// The same object as <see cref="Instance"/>.
		/// </summary>
		public static BackendInfo Current
		{
			get { return Instance; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the backend directory server ("host" or "host:port").
		/// </summary>
		public string Server
		{
			get { return server; }
		}

		/// <summary>
		/// Gets the identifier of the backend directory server.
		/// </summary>
		public NtdsDirectoryIdentifier DirectoryIdentifier
		{
			get { return directoryIdentifier; }
		}

		/// <summary>
		/// Gets host name, server name and ports of the backend directory instance.
		/// </summary>
		internal NtdsBasicInfo NtdsBasicInfo
		{
			get { return ntdsBasicInfo ?? (ntdsBasicInfo = new NtdsBasicInfo(directoryIdentifier)); }
		}

		/// <summary>
		/// Gets the backend directory instance.
		/// </summary>
		internal AdamInstance AdamInstance
		{
			get { return adamInstance ?? (adamInstance = new AdamInstance(server)); }
		}

		/// <summary>
		/// Gets the partition replicated between all service instances of the configuration set.
		/// The configuration section is read on each call, so a refreshed section is seen at once.
		/// </summary>
		public ReplicatedPartitionConfigurationElement ReplicatedPartition
		{
			get { return BackendInfoConfigurationSection.Instance.ReplicatedPartition; }
		}

		/// <summary>
		/// Gets the partition that only this service instance uses. The configuration section is
		/// read on each call: the backend initializer rewrites the partition's DN and refreshes
		/// the section.
		/// </summary>
		public BackendPartitionConfigurationElement LocalPartition
		{
			get { return BackendInfoConfigurationSection.Instance.LocalPartition; }
		}

		/// <summary>
		/// Gets the container that holds the configuration objects.
		/// </summary>
		public AdsPath ConfigurationContainerPath
		{
			get { return ReplicatedPartition.ConfigurationContainerPath; }
		}

		/// <summary>
		/// Gets the container with the extending objects replicated between all partitions.
		/// </summary>
		public AdsPath ExtendingObjectsContainerPath
		{
			get { return ReplicatedPartition.ExtendingObjectsContainerPath; }
		}

		/// <summary>
		/// Gets the id of this service instance: the GUID of its local partition.
		/// </summary>
		public Guid ServiceInstanceId
		{
			get
			{
				if (serviceInstanceId == null)
				{
					serviceInstanceId = ReadObjectGuid(LocalPartition.PartitionDN);
				}
				return serviceInstanceId.Value;
			}
		}

		/// <summary>
		/// Gets the id of the configuration set: the GUID of the replicated partition.
		/// </summary>
		public Guid ConfigurationSetId
		{
			get
			{
				if (configurationSetId == null)
				{
					configurationSetId = ReadObjectGuid(ReplicatedPartition.PartitionDN);
				}
				return configurationSetId.Value;
			}
		}

		/// <summary>
		/// Gets the id that the configuration set keeps when it is restored or rebuilt: the
		/// adm-ConfigurationSetImmutableId of its settings object (the backend initializer writes
		/// it on first start).
		/// </summary>
		public Guid ConfigurationSetImmutableId
		{
			get
			{
				if (configurationSetImmutableId == null)
				{
					string settingsDN = ReplicatedPartition.PartitionPath.CreateChildPath(BackendRdns.ConfigurationSetSettings).DN;
					configurationSetImmutableId = ReadGuid(settingsDN, "adm-ConfigurationSetImmutableId");
				}
				return configurationSetImmutableId.Value;
			}
		}

		/// <summary>
		/// Gets the id of the backend directory's configuration set: the GUID of its configuration
		/// naming context.
		/// </summary>
		public Guid AdamConfigurationSetId
		{
			get
			{
				if (adamConfigurationSetId == null)
				{
					adamConfigurationSetId = ReadObjectGuid(AdamInstance.RootDse.ConfigurationNamingContext);
				}
				return adamConfigurationSetId.Value;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets the path of a configuration container by its alias. Containers that lie at a fixed
		/// place below the partitions are resolved without the directory; any other alias must
		/// have been registered with <see cref="WellKnownContainerManager"/>.
		/// </summary>
		/// <exception cref="ArgumentException">No container has this alias.</exception>
		public static AdsPath GetContainerPath(string alias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			AdsPath path = Instance.FindContainerPath(alias);
			if (path != null)
			{
				return path;
			}

			WellKnownContainerInfo info = WellKnownContainerManager.GetWellKnownContainer(alias);
			if (info == null)
			{
				throw new ArgumentException(ExceptionHelper.FormatMessage("Unknown container alias '{0}'.", alias), "alias");
			}
			return info.ObjectPath;
		}

		/// <summary>
		/// Gets the path of a registered well-known container; an alias that is not registered
		/// is resolved as <see cref="GetContainerPath"/> does.
		/// </summary>
		public AdsPath GetWellKnownContainerPath(string alias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			WellKnownContainerInfo info = WellKnownContainerManager.GetWellKnownContainer(alias);
			return info != null ? info.ObjectPath : GetContainerPath(alias);
		}

		/// <summary>
		/// Gets the time a change in the replicated partition may take to reach every instance of
		/// the backend's configuration set: the longest replication interval of its site links.
		/// With a single instance nothing replicates and <paramref name="minimumMinutes"/> is
		/// returned; the result is never shorter than that.
		/// </summary>
		public TimeSpan CalculateReplicationInterval(int minimumMinutes = 0)
		{
			int minutes = 0;

			if (AdamInstance.ConfigurationSet.FindInstances().Count > 1)
			{
				string sitesDN = "CN=Sites," + AdamInstance.RootDse.ConfigurationNamingContext;
				using (LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier).Build())
				{
					try
					{
						var searchHelper = new LdapSearchHelper(connection);
						foreach (SearchResultEntry entry in searchHelper.FetchSubtree(sitesDN, "(objectClass=siteLink)", false, replIntervalAttribute))
						{
							if (entry.Attributes.Contains(replIntervalAttribute))
							{
								minutes = Math.Max(minutes, int.Parse((string)entry.Attributes[replIntervalAttribute][0], System.Globalization.CultureInfo.InvariantCulture));
							}
						}
					}
					catch (DirectoryException exc)
					{
						throw new DirectoryErrorExceptionBuilder(exc, connection).CreateException();
					}
				}
			}

			return TimeSpan.FromMinutes(Math.Max(minutes, minimumMinutes));
		}

		#endregion

		#region Private methods

		private const string replIntervalAttribute = "replInterval";

		/// <summary>
		/// Resolves the aliases of the containers that lie at a fixed place: the partitions, the
		/// containers their configuration elements name, and the containers below
		/// <see cref="BackendRdns"/> gives names for. Returns null for any other alias.
		/// </summary>
		private AdsPath FindContainerPath(string alias)
		{
			ReplicatedPartitionConfigurationElement replicated = ReplicatedPartition;
			BackendPartitionConfigurationElement local = LocalPartition;

			switch (alias)
			{
				case "ReplicatedPartition": return replicated.PartitionPath;
				case "ReplicatedPartitionRootContainer": return replicated.RootContainerPath;
				case "LocalPartition": return local.PartitionPath;
				case "ConfigurationRoot": return replicated.ConfigurationContainerPath;
				case "ExtendingObjects": return replicated.ExtendingObjectsContainerPath;
				case "ManagedDomains": return replicated.ManagedDomainsContainerPath;
				case "BusinessUnits": return replicated.BusinessUnitsContainerPath;
				case "WebUISetting": return replicated.WebUISettingsPath;
				case "SmsSettings": return replicated.SmsSettingsPath;
				case "SelfServiceClientSettings": return replicated.SelfServiceClientSettingsPath;
				case "CloudServices": return replicated.CloudServicesPath;
				case "ConfigurationSetSettings": return replicated.PartitionPath.CreateChildPath(BackendRdns.ConfigurationSetSettings);
				case "ServiceSettings": return local.PartitionPath.CreateChildPath("CN=ServiceSettings");
				case "CommandQueue": return local.RootContainerPath.CreateChildPath(BackendRdns.PipelineProcessor).CreateChildPath(BackendRdns.CommandQueue);
			}

			KeyValuePair<string, string> parentAndRdn;
			if (!childContainers.TryGetValue(alias, out parentAndRdn))
			{
				return null;
			}
			return FindContainerPath(parentAndRdn.Key).CreateChildPath(parentAndRdn.Value);
		}

		/// <summary>
		/// Reads the objectGUID of an object in the backend.
		/// </summary>
		private Guid ReadObjectGuid(string dn)
		{
			return ReadGuid(dn, "objectGUID");
		}

		/// <summary>
		/// Reads a GUID kept as 16 bytes in an attribute of an object in the backend.
		/// </summary>
		private Guid ReadGuid(string dn, string attributeName)
		{
			using (LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier).Build())
			{
				try
				{
					SearchResultEntry entry = new LdapSearchHelper(connection).FetchSingleEntry(dn, true, attributeName);
					return new Guid((byte[])entry.Attributes[attributeName].GetValues(typeof(byte[]))[0]);
				}
				catch (DirectoryException exc)
				{
					throw new DirectoryErrorExceptionBuilder(exc, connection).CreateException();
				}
			}
		}

		/// <summary>
		/// Alias to (alias of the parent container, RDN) of the containers below the fixed ones.
		/// </summary>
		private static readonly Dictionary<string, KeyValuePair<string, string>> childContainers =
			new Dictionary<string, KeyValuePair<string, string>>(StringComparer.Ordinal)
			{
				{ "AccessControl", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.AccessControl) },
				{ "AccessControlRoles", new KeyValuePair<string, string>("AccessControl", BackendRdns.SecurityRoles) },
				{ "BusinessRules", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.BusinessRules) },
				{ "CustomCommands", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.CustomCommands) },
				{ BackendContainerPaths.ScheduledTasks, new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ScheduledTasks) },
				{ "ApprovalRequests", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ApprovalRequests) },
				{ "PropertyPatterns", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.PropertyPatterns) },
				{ "ServiceLog", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ServiceLog) },
				{ "ClientAppsContainer", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ClientApps) },
				{ "WebUIConfigurationContainer", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.WebUIConfiguration) },
				{ "BusinessUnitQueries", new KeyValuePair<string, string>("BusinessUnits", BackendRdns.BusinessUnitQueries) },
				{ "CloudServicesO365", new KeyValuePair<string, string>("CloudServices", BackendRdns.Microsoft365) },
				{ "PasswordSelfService", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.PasswordSelfService) },
				{ "PasswordSelfServicePolicies", new KeyValuePair<string, string>("PasswordSelfService", BackendRdns.PasswordSelfServicePolicies) },
				{ "PasswordSelfServiceStatistics", new KeyValuePair<string, string>("PasswordSelfService", BackendRdns.PasswordSelfServiceStatistics) },
				{ "ReportsRoot", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ReportsRoot) },
				{ BackendContainerPaths.Reports, new KeyValuePair<string, string>("ReportsRoot", BackendRdns.Reports) },
				{ BackendContainerPaths.ReportOverviews, new KeyValuePair<string, string>("ReportsRoot", BackendRdns.ReportOverviews) },
				{ BackendContainerPaths.ReportCategories, new KeyValuePair<string, string>("ReportsRoot", BackendRdns.ReportCategories) },
				{ "ReportSchedule", new KeyValuePair<string, string>("ReportsRoot", BackendRdns.ReportSchedule) },
			};

		#endregion
	}
}
