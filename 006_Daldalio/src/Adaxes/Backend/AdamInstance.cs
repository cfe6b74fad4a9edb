/*
 * Wraps one directory server instance that is reached over LDAP. Construction resolves the names
 * of its service and server entries, then Initialize reads its LDAP port, SSL port and DNS host
 * name. Those values form HostPort, which every later operation uses to open its own connection.
 * The configuration set and the root DSE are fetched lazily and then cached. Creating a partition
 * takes two stages: a crossRef is written on the domain naming role owner, then copied here before
 * the partition head is added.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Backend
{
	internal class AdamInstance
	{
		private AdamConfigurationSet configurationSet;
		private string dnsHostName;
		private readonly string dsServiceName;
		private int port;
		private readonly string serverName;
		/// <summary>
		/// Stays 0 when the service entry has no msDS-PortSSL value, and CreatePartition still
		/// writes that 0 into dnsRoot.
		/// </summary>
		private int sslPort;
		/// <summary>
		/// Set by the single-argument constructor; otherwise fetched through HostPort on first
		/// access of RootDse.
		/// </summary>
		private NtdsRootDse rootDse;

		public AdamInstance(string server)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(server, "server");
			rootDse = NtdsRootDse.GetRootDse(new LdapDirectoryIdentifier(server));
			dsServiceName = rootDse.DSServiceName;
			serverName = rootDse.ServerName;
			Initialize(server);
		}

		public AdamInstance(string server, string dsServiceName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(server, "server");
			ExceptionHelper.ThrowIfNullOrEmpty(dsServiceName, "dsServiceName");

			this.dsServiceName = dsServiceName;
			// The server entry is the parent of the service entry, e.g. CN=NTDS
			// Settings,CN=S1,CN=Servers,... gives CN=S1,CN=Servers,...
			this.serverName    = new DN(dsServiceName).Parent.ToString();
			Initialize(server);
		}

		public AdamConfigurationSet ConfigurationSet
		{
			get
			{
				// Created on first access from this instance's host and port, then reused by
				// IsRoleOwner and CreatePartition.
				return configurationSet ?? (configurationSet = new AdamConfigurationSet
					(DnsHostName + ":" + Port.ToString(CultureInfo.InvariantCulture)));
			}
		}

		public string DnsHostName
		{
			get { return dnsHostName; }
		}

		public string DsServiceName
		{
			get { return dsServiceName; }
		}

		public string HostPort
		{
			get { return DnsHostName + ":" + Port.ToString(CultureInfo.InvariantCulture); }
		}

		public int Port
		{
			get { return port; }
		}

		public NtdsRootDse RootDse
		{
			get { return rootDse ?? (rootDse = NtdsRootDse.GetRootDse(new LdapDirectoryIdentifier(HostPort))); }
		}

		public string ServerName
		{
			get { return serverName; }
		}

		public string Site
		{
			// Two levels above the server entry is the site entry, so for
			// CN=S1,CN=Servers,CN=Site1,... this yields Site1.
			get { return new DN(ServerName).Parent.Parent.Leaf.Value; }
		}

		public int SslPort
		{
			get { return sslPort; }
		}

		public void CreatePartition(string partitionName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(partitionName, "partitionName");

			DN entryDn;
			// The crossRef has to be written on the current domain naming role owner, which may be
			// another instance than this one.
			var domainNamingMaster = ConfigurationSet.GetRoleOwner(AdamFsmoRole.DomainNamingMaster);
			try
			{
				entryDn = new DN(domainNamingMaster.RootDse.ConfigurationNamingContext);
				entryDn.AddLeaf("cn=Partitions");
				// A new GUID names each crossRef, so repeated calls do not collide on the entry
				// name.
				entryDn.AddLeaf(new Rdn("cn", Guid.NewGuid().ToString(String.Empty, CultureInfo.InvariantCulture)));

				using (var ldapConnection = new LdapConnectionBuilder(domainNamingMaster.HostPort).Build())
				{
					var request = new AddRequest(entryDn.ToString(), "crossRef");

					var attribute = new DirectoryAttribute("nCName", partitionName);
					request.Attributes.Add(attribute);

					// dnsRoot records this instance, not the role owner, as host:port:sslport,
					// e.g. host1:50000:50001.
					attribute = new DirectoryAttribute("dnsRoot",
									DnsHostName + ":" + Port.ToString(CultureInfo.InvariantCulture) +
									":" + SslPort.ToString(CultureInfo.InvariantCulture));
					request.Attributes.Add(attribute);

					attribute = new DirectoryAttribute("Enabled", "FALSE");
					request.Attributes.Add(attribute);

					ldapConnection.SendRequest(request);
				}
			}
			catch (DirectoryException ex)
			{
				// Errors are reported against the host that raised them: the role owner here, this
				// instance in the second stage.
				throw new DirectoryErrorExceptionBuilder(ex, domainNamingMaster.HostPort).CreateException();
			}

			try
			{
				using (var ldapConnection = new LdapConnectionBuilder(HostPort).Build())
				{
					// Setting replicateSingleObject on the root DSE (empty DN) asks this instance
					// to pull the new crossRef from the role owner, named as serviceDN:entryDN, so
					// the crossRef exists locally before the partition head is added.
					var replicationPath = String.Concat(domainNamingMaster.DsServiceName, ":", entryDn.ToString());

					var request = new ModifyRequest
					    (
							String.Empty,
							DirectoryAttributeOperation.Replace,
							"replicateSingleObject",
							replicationPath
					    );

					ldapConnection.SendRequest(request);

					var addRequest = new AddRequest(partitionName, "container");

					// instanceType 5 combines the head-of-naming-context flag (1) with the
					// writable flag (4).
					var addedAttribute = new DirectoryAttribute("instanceType", "5");
					addRequest.Attributes.Add(addedAttribute);

					ldapConnection.SendRequest(addRequest);
				}
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder(ex, HostPort).CreateException();
			}
		}

		public void DeletePartition(string partitionName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(partitionName, "partitionName");

			try
			{
				using (var ldapConnection = new LdapConnectionBuilder(HostPort).Build())
				{
					var ldapHelper = new LdapSearchHelper(ldapConnection);
					// Searches the Partitions container for the crossRef whose nCName equals the
					// partition name; the attribute 1.1 asks for DNs only.
					var baseDn = "cn=Partitions" + ',' + RootDse.ConfigurationNamingContext;
					var filter = FilterBuilder.Create("nCName", partitionName);
					var entries = ldapHelper.FetchSubtree(baseDn, filter, false, "1.1");
					if (entries.Count == 0)
					{
						// Finding no match is raised as the Win32 object-not-found code, not as a
						// directory error.
						throw new ComExceptionBuilder(ComHresult.FromWin32(Win32Error.ERROR_DS_OBJ_NOT_FOUND), null).CreateException();
					}

					// The crossRef entry is the one deleted, and only the first match is used.
					var request = new DeleteRequest(entries[0].DistinguishedName);
					ldapConnection.SendRequest(request);
				}
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder(ex, HostPort).CreateException();
			}
		}

		public bool IsAlive()
		{
			LdapConnection ldapConnection = null;
			try
			{
				ldapConnection = new LdapConnectionBuilder(HostPort).Build();
				var ldapHelper = new LdapSearchHelper(ldapConnection);
				// A root DSE read with no attributes shows that the server answers. Directory
				// errors turn into false, while other exceptions still propagate.
				ldapHelper.FetchSingleEntry(String.Empty, true, Array.Empty<string>());
				return true;
			}
			catch (DirectoryException)
			{
				return false;
			}
			finally
			{
				if (ldapConnection != null)
				{
					ldapConnection.Dispose();
				}
			}
		}

		public bool IsRoleOwner(AdamFsmoRole role)
		{
			// DN text is compared case-insensitively.
			return StringComparer.OrdinalIgnoreCase.Equals
					(ConfigurationSet.GetRoleOwner(role).DsServiceName, DsServiceName);
		}

		public void SeizeRole(AdamFsmoRole role)
		{
			AdamFsmoRoleManager.GetManager(role).SeizeRole(this);
		}

		public void TransferFsmoRole(AdamFsmoRole role)
		{
			AdamFsmoRoleManager.GetManager(role).TransferRole(this);
		}

		public void SetTombstoneLifetime(int newLifeTimeDays)
		{
			// Zero and negative values are rejected before any connection is opened.
			if (newLifeTimeDays <= 0)
				throw new ArgumentOutOfRangeException("newLifeTimeDays");

			// Builds CN=Directory Service,CN=Windows NT,CN=Services under the configuration naming
			// context, where tombstoneLifetime is kept in days.
			DN entryDn = new DN(RootDse.ConfigurationNamingContext);
			entryDn.AddLeaf("cn=Services");
			entryDn.AddLeaf("CN=Windows NT");
			entryDn.AddLeaf("CN=Directory Service");

			try
			{
				using (LdapConnection ldapConnection = new LdapConnectionBuilder(HostPort).Build())
				{
					ModifyRequest request = new ModifyRequest
						(
				            entryDn.ToString(),
						DirectoryAttributeOperation.Replace,
						"tombstoneLifetime",
                        newLifeTimeDays.ToString(CultureInfo.InvariantCulture)
					);

			        ldapConnection.SendRequest(request);
		     	}
	    	}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder(ex, HostPort).CreateException();
			}
		}

		/// <summary>
		/// Relies on dsServiceName and serverName, which both constructors set before calling it.
		/// It connects through the caller's server string because HostPort is not known yet.
		/// </summary>
		private void Initialize(string server)
		{
			try
			{
				using (LdapConnection ldapConnection = new LdapConnectionBuilder(server).Build())
				{
					LdapSearchHelper ldapHelper = new LdapSearchHelper(ldapConnection);
					SearchResultEntry entry = ldapHelper.FetchSingleEntry
											  (
											  	dsServiceName,
												true,
                                                "msDS-PortLDAP",
												"msDS-PortSSL"
											  );

					// msDS-PortLDAP is required and is parsed with the invariant culture, e.g.
					// "50000" gives 50000.
					port = Int32.Parse
						   (
							LdapSearchHelper.GetTextValue(entry, "msDS-PortLDAP", true),
                            CultureInfo.InvariantCulture
						   );

					
					if (entry.Attributes.Contains("msDS-PortSSL"))
					{
						sslPort = Int32.Parse
							   (
								LdapSearchHelper.GetTextValue(entry, "msDS-PortSSL", true),
								CultureInfo.InvariantCulture
							   );
					}

					// The DNS host name is read from the server entry, not from the service entry.
					entry = ldapHelper.FetchSingleEntry
							(
								serverName,
								true,
								"dnsHostName"
							);

					dnsHostName = LdapSearchHelper.GetTextValue(entry, "dnsHostName", true);
				}
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder(ex, server).CreateException();
			}
        }
	}
}
