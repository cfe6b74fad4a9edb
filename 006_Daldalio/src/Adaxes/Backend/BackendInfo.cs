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
	public sealed partial class BackendInfo
	{
		#region Variables

		private static readonly object syncRoot = new object();
		private static volatile BackendInfo instance;

		private readonly string server;
		private readonly NtdsDirectoryIdentifier directoryIdentifier;

		/// <summary>
		/// These are read from the backend on first use and cached for the life of the process.
		/// </summary>
		private NtdsBasicInfo ntdsBasicInfo;
		private Guid? serviceInstanceId;
		private Guid? configurationSetId;
		private Guid? configurationSetImmutableId;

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

		#endregion

		#region Private methods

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

		#endregion
	}
}
