using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a configuration object class that represents an on-premise Exchange organization.
	/// </summary>
	internal class OnPremiseExchangeOrganization : ExchangeOrganization
	{
		private ReadOnlyCollection<ExchangeAdministrativeGroup> administrativeGroups;
		private Dictionary<ADM_EXCHANGE_VERSION, HashSet<string>> serverVersions;
		private bool isAccessibleViaLdap;
		private bool hasHybridConfiguration;

		/// <summary>
		/// Initializes a new instance of the <see cref="OnPremiseExchangeOrganization"/> class.
		/// </summary>
		/// <param name="objectBuilder">An instance of the configuration object builder that
		/// implements object initialization process logic.</param>
		public OnPremiseExchangeOrganization(OnPremiseExchangeOrganizationBuilder objectBuilder)
			: base(objectBuilder)
		{
			// Runs after base construction; a failure is logged and leaves the hybrid flag false
			// instead of failing construction.
			InitHasHybridConfiguration();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OnPremiseExchangeOrganization"/> class.
		/// </summary>
		/// <param name="objectBuilder">An instance of the configuration object builder
		/// that implement object initialization process logic</param>
		/// <param name="dialPlanBuilders">The list of UM dial plan builders obtained from the server</param>
		/// <param name="umMailboxPolicyBuilders">The list of UM mailbox policies obtained from the server</param>
		/// <param name="addressBookPolicyBuilders">The list of address book policies obtained from the server.</param>
		/// <param name="managedFolderPolicyBuilders">The list of managed folder mailbox policies
		/// obtained from the server.</param>
		/// <param name="mobileDevicesMailboxPolicyBuilders">The list of mobile devices mailbox policies
		/// obtained from the server.</param>
		/// <param name="owaPolicyBuilders">The list of OWA mailbox policies obtained from the server.</param>
		/// <param name="retentionPolicyBuilders">The list of Messaging Records Management retention policies
		/// obtained from the server.</param>
		/// <param name="roleAssignmentPolicyBuilders">The list of Role assignment policies obtained from the server.</param>
		/// <param name="sharingPolicyBuilders">The list of Sharing policies obtained from the server.</param>
		/// <param name="hasHybridConfiguration">Indicates whether the organization has a hybrid configuration.</param>
		public OnPremiseExchangeOrganization(OnPremiseExchangeOrganizationBuilder objectBuilder,
			IList<UMDialPlanBuilder> dialPlanBuilders, IList<UMMailboxPolicyBuilder> umMailboxPolicyBuilders,
			IList<MailboxPolicyBuilder> addressBookPolicyBuilders,
			IList<MailboxPolicyBuilder> managedFolderPolicyBuilders,
			IList<MobileDevicesMailboxPolicyBuilder> mobileDevicesMailboxPolicyBuilders,
			IList<MailboxPolicyBuilder> owaPolicyBuilders, IList<RetentionPolicyBuilder> retentionPolicyBuilders,
			IList<MailboxPolicyBuilder> roleAssignmentPolicyBuilders, IList<SharingPolicyBuilder> sharingPolicyBuilders,
			bool hasHybridConfiguration)
			: base(objectBuilder, dialPlanBuilders, umMailboxPolicyBuilders, addressBookPolicyBuilders,
				managedFolderPolicyBuilders, mobileDevicesMailboxPolicyBuilders, owaPolicyBuilders, retentionPolicyBuilders,
				roleAssignmentPolicyBuilders, sharingPolicyBuilders)
		{
			// This path takes the hybrid flag from the caller and skips the lookup operation.
			this.hasHybridConfiguration = hasHybridConfiguration;
		}

		#region Overrides of ExchangeOrganization
		/// <summary>
		/// Gets a value indicating the Exchange organization location.
		/// </summary>
		/// <value>The Exchange organization location</value>
		public override ExchangeLocation Location
		{
			get { return ExchangeLocation.OnPremise; }
		}

		/// <summary>
		/// Returns a value indicating whether organization servers are accessible via LDAP.
		/// </summary>
		/// <value>True, if organization servers are accessible via LDAP; otherwise, false.</value>
		public override bool IsAccessibleViaLdap
		{
			get { return isAccessibleViaLdap; }
		}

		/// <summary>
		/// Builds the object.
		/// </summary>
		/// <returns></returns>
		protected override string BuildDisplayName()
		{
			return ForestName;
		}

		/// <summary>
		/// Checks whether address book policy objects are supported by the organization.
		/// </summary>
		public override bool AreAddressBookPoliciesSupported()
		{
			// ContainsServerOfVersionOrLater relies on the version enum values rising with release
			// order.
			return ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
		}

		/// <summary>
		/// Determines whether the organization supports the managed Folder Mailbox Policy objects.
		/// </summary>
		public override bool AreManagedFolderMailboxPoliciesSupported()
		{
			// Exact matches only: an organization with only 2013 or later servers reports no
			// managed folder policy support.
			return ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007)
				|| ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
		}

		/// <summary>
		/// Determines whether the organization supports the Sharing Policy objects.
		/// </summary>
		public override bool AreSharingPoliciesSupported()
		{
			return ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
		}

		/// <summary>
		/// Determines whether the organization supports the Role Assignment Policies objects.
		/// </summary>
		public override bool AreRoleAssignmentPoliciesSupported()
		{
			return ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
		}

		/// <summary>
		/// Determines whether the organization supports the Retention Policies objects.
		/// </summary>
		public override bool AreRetentionPoliciesSupported()
		{
			return ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
		}

		/// <summary>
		/// Checks whether mobile devices mailbox policies are supported by the organization.
		/// </summary>
		public override bool AreMobileDevicesMailboxPoliciesSupported()
		{
			return ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007);
		}

		/// <summary>
		/// Determines whether the organization supports the OWA Mailbox Policies objects.
		/// </summary>
		public override bool AreOwaMailboxPoliciesSupported()
		{
			return ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
		}

		/// <summary>
		/// Returns the list of Exchange versions of any servers belonging to the organization.
		/// </summary>
		public override ADM_EXCHANGE_VERSION[] GetServerVersions()
		{
			// Order follows dictionary enumeration, not version order.
			return new List<ADM_EXCHANGE_VERSION>(serverVersions.Keys).ToArray();
		}

		/// <summary>
		/// Checks whether Unified Messaging is supported by the organization.
		/// </summary>
		public override bool IsUnifiedMessagingSupported()
		{
			// Exact versions only, so versions after 2016 or before 2007 do not enable Unified
			// Messaging.
			return ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007)
			    || ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
			    || ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
			    || ContainsServerOfVersion(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016);
		}

		#endregion
		
		/// <summary>
		/// Method called before all other properties are initialized in the object
		/// constructor.
		/// </summary>
		protected override void PreInit(ExchangeOrganizationBuilder builder)
		{
			// The base PreInit runs first; administrative groups and server versions must be set
			// here because the feature checks read serverVersions.
			base.PreInit(builder);

			// The cast throws if the organization was built from another builder type.
			OnPremiseExchangeOrganizationBuilder oBuilder = (OnPremiseExchangeOrganizationBuilder)builder;

			// initialize Administrative Group names
			List<ExchangeAdministrativeGroup> ags = new List<ExchangeAdministrativeGroup>(oBuilder.AdministrativeGroups.Count);
			foreach (ExchangeAdministrativeGroupBuilder agBuilder in oBuilder.AdministrativeGroups)
			{
				// Groups are built with this partly constructed organization as parent, so they
				// must not rely on members set later in this method.
				ExchangeAdministrativeGroup ag = agBuilder.BuildObject(this);
				ags.Add(ag);
			}
			administrativeGroups = ags.AsReadOnly();

			// initialize accessibility via LDAP
			isAccessibleViaLdap = oBuilder.IsAccessibleViaLdap;

			// build server versions
			serverVersions = new Dictionary<ADM_EXCHANGE_VERSION, HashSet<string>>();
			foreach (ExchangeAdministrativeGroup ag in administrativeGroups)
			{
				foreach (ExchangeServer server in ag.Servers)
				{
					// Servers are grouped by version; FQDNs compare case-insensitively, so the
					// same host in differing case counts once.
					if (!serverVersions.TryGetValue(server.Version, out HashSet<string> serverFqdnSet))
					{
						serverFqdnSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
						serverVersions.Add(server.Version, serverFqdnSet);
					}

					// A null FQDN is still stored in the set, so it counts as a server of that
					// version.
					serverFqdnSet.Add(server.Fqdn);
				}
			}
		}

		#region Properties

		/// <summary>
		/// Gets a list of Administrative groups in the organization.
		/// </summary>
		public ReadOnlyCollection<ExchangeAdministrativeGroup> AdministrativeGroups
		{
			get { return administrativeGroups; }
		}

		/// <summary>
		/// Gets the forest name.
		/// </summary>
		public string ForestName
		{
			// Derived from the organization DN each time, so it follows the DN's domain
			// components.
			get { return Transform.ExtractDomainNameFromDN(DN); }
		}

		/// <summary>
		/// Determines whether the forest containing this organization is in a hybrid mode
		/// that is configured to route messages to Exchange Online organization.
		/// </summary>
		public bool HasHybridConfiguration
		{
			get { return hasHybridConfiguration; }
		}

		#endregion

		/// <summary>
		/// Checks if the organization has any servers of the specified version.
		/// </summary>
		/// <param name="version">The exact version to look for.</param>
		/// <returns>Returns <see langword="true"/> if at least one server of the specified
		/// <paramref name="version"/> is found in the organization.</returns>
		public bool ContainsServerOfVersion(ADM_EXCHANGE_VERSION version)
		{
			return ContainsServerOfVersion(version, null);
		}

		/// <summary>
		/// Checks if the organization has any servers of the specified version.
		/// </summary>
		/// <param name="version">The exact version to look for.</param>
		/// <param name="allowedServers">FQDNs of servers to exclusively check for the specified
		/// <paramref name="version"/>.</param>
		/// <returns>Returns <see langword="true"/> if at least one allowed server of the specified
		/// <paramref name="version"/> is found in the organization.</returns>
		public bool ContainsServerOfVersion(ADM_EXCHANGE_VERSION version, HashSet<string> allowedServers)
		{
			if (serverVersions.TryGetValue(version, out HashSet<string> serverFqdnSet))
			{
				// A null or empty allowed list means any server of that version qualifies.
				if (allowedServers == null || allowedServers.Count == 0 || allowedServers.Overlaps(serverFqdnSet))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the organization has any servers of the specified version or later.
		/// </summary>
		/// <param name="version">The exact version to look for.</param>
		/// <returns>Returns <see langword="true"/> if at least one
		/// server of the specified <paramref name="version"/> or later is found in the organization.</returns>
		public bool ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION version)
		{
			// Returns true for any version key at or above the one given; an organization with no
			// servers returns false.
			foreach (var kvp in serverVersions)
			{
				if (kvp.Key >= version)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the list of all Exchange servers in the organization.
		/// Servers are sorted by the following criteria:
		/// 1) Preferred site servers first than other sites
		/// 2) Latest Exchange version first (<see cref="ExchangeServer.ExactVersion"/>)
		/// 3) Client Access role servers first
		/// </summary>
		public ReadOnlyCollection<ExchangeServer> GetServersSortedByAvailability()
		{
			// Collects servers from every administrative group before sorting.
			var tmpList = new List<ExchangeServer>();
			foreach (ExchangeAdministrativeGroup group in this.AdministrativeGroups)
			{
				tmpList.AddRange(group.Servers);
			}

			// A failure in the site lookup or the comparison is logged and the list is returned
			// unsorted rather than thrown.
			try
			{
				// Passing null looks up the site of the local computer, which becomes the
				// preferred site.
				var comparer = new ExchangeServerAvailabilityComparer(SafeNativeMethods.GetSiteName(null));
				tmpList.Sort(comparer);
			}
			catch (Exception e)
			{
				Logger.Log(1310, ForestName, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions {
					Exception = e
				});
			}

			return tmpList.AsReadOnly();
		}

		/// <summary>
		/// Checks if a given AdmObject is from the same forest as the Exchange organization.
		/// </summary>
		/// <param name="admObject">The object to check.</param>
		/// <returns>True if the object is from the same forest, otherwise false.</returns>
		public bool IsObjectFromSameForest(IAdmObject admObject)
		{
			// The object's domain must be a managed domain; the forest names are compared
			// case-insensitively.
			ManagedDomain d = ManagedDomainServices.GetManagedDomain(AdsiHelper.GetObjectDomain(admObject.ObjectInfo.Path));
			return StringComparer.OrdinalIgnoreCase.Equals(d.ForestName, this.ForestName);
		}

		/// <summary>
		/// Determines whether the specified Exchange organization is accessible via LDAP from the computer
		/// where the current instance of Lorverio Service is hosted.
		/// </summary>
		public bool IsFromCurrentComputerForest()
		{
			// Queries a domain controller for the local computer's forest, so it needs a reachable
			// directory service.
			DomainControllerInfo info = SafeNativeMethods.GetDomainControllerInfo(null, null, null, 
				LookupDCFlags.ReturnDnsName | LookupDCFlags.DirectoryServiceRequired);
			
			return StringComparer.OrdinalIgnoreCase.Equals(info.DnsForestName, this.ForestName);
		}

		/// <summary>
		/// Tries to get the mailbox database with the specified distinguished name.
		/// </summary>
		/// <param name="databaseDN">The mailbox database distinguished name to look for.</param>
		/// <param name="result">The returned mailbox database.</param>
		/// <returns>Returns true, if the mailbox database is found; otherwise, returns false.</returns>
		public bool TryGetDatabase(DN databaseDN, out ExchangeMailboxDatabase result)
		{
			ExchangeConfigurationObject fundamentals;
			if (!TryGetObject(databaseDN, out fundamentals))
			{
				result = null;
				return false;
			}

			// An object with that DN that is not a mailbox database returns false with a null
			// result.
			result = fundamentals as ExchangeMailboxDatabase;
			if (result == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tries to get the mailbox database with the specified GUID.
		/// </summary>
		/// <param name="databaseGuid">The GUID of the database to look for.</param>
		/// <param name="result">The returned mailbox database.</param>
		/// <returns>Returns <see langword="true"/>, if the mailbox database is found; otherwise, returns <see langword="false"/>.</returns>
		public bool TryGetDatabase(Guid databaseGuid, out ExchangeMailboxDatabase result)
		{
			if (!TryGetObject(databaseGuid, out ExchangeConfigurationObject fundamentals))
			{
				result = null;
				return false;
			}

			result = fundamentals as ExchangeMailboxDatabase;
			if (result == null)
			{
				return false;
			}

			return true;
		}

		private void InitHasHybridConfiguration()
		{
			// Called from the constructor, so the operation sees an organization whose
			// initialization has completed.
			var op = new HasOrganizationHybridConfigurationOperation(this);
			try
			{
				op.Execute();
				this.hasHybridConfiguration = op.Result;
			}
			catch (Exception e)
			{
				Logger.Log(1309, DisplayName, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions {
					Exception = e
				});
			}
		}

		private class ExchangeServerAvailabilityComparer : Comparer<ExchangeServer>
		{
			private readonly string preferredSiteName;

			public ExchangeServerAvailabilityComparer(string preferredSiteName)
			{
				this.preferredSiteName = preferredSiteName;
			}

			/// <summary>
			/// Negative means x sorts first: nulls lead, then preferred-site servers, then higher
			/// exact versions, then Client Access servers.
			/// </summary>
			public override int Compare(ExchangeServer x, ExchangeServer y)
			{
				// if both are null or both reference the same object
				if (ReferenceEquals(x, y))
				{
					return 0;
				}

				// if x is null, then y is greater
				if (x == null)
				{
					return -1;
				}

				// if y is null, then x is greater
				if (y == null)
				{
					return 1;
				}

				// the following code can be simplified by:
				// (x.SiteDN != null ? x.SiteDN.Leaf.Value : string.Empty) == preferredSiteName
				// however, DN.Compare method will throw an exception is case of empty DN values
				bool xInPreferredSite = false;
				if (x.SiteDN != null)
				{
					// Only the leaf of the site DN is compared, case-insensitively, with the
					// preferred site name.
					xInPreferredSite = StringComparer.OrdinalIgnoreCase.Equals(preferredSiteName, x.SiteDN.Leaf.Value);
				}

				// to simplify the following code
				bool yInPreferredSite = false;
				if (y.SiteDN != null)
				{
					yInPreferredSite = StringComparer.OrdinalIgnoreCase.Equals(preferredSiteName, y.SiteDN.Leaf.Value);
				}

				// if 'x' is in preferred site and 'y' is not, 'x' is considered the greater one
				if (xInPreferredSite && !yInPreferredSite)
				{
					return -1;
				}

				// vice-versa
				if (!xInPreferredSite && yInPreferredSite)
				{
					return 1;
				}

				// At this point we know that either both servers are located in non-preferred sites
				// or both are located in preferred site (including null site). So location is something
				// we could peacefully ignore.

				int result = x.ExactVersion.CompareTo(y.ExactVersion);
				// The version comparison is inverted so newer servers sort earlier; e.g. versions
				// 15.2 and 15.1 give -1.
				if (result < 0)
				{
					return 1;
				}
				if (result > 0)
				{
					return -1;
				}

				bool xIsCas = ((x.Roles & ExchangeServerRoles.ClientAccess) != 0);
				bool yIsCas = ((y.Roles & ExchangeServerRoles.ClientAccess) != 0);

				if (xIsCas && !yIsCas)
				{
					return -1;
				}
				if (!xIsCas && yIsCas)
				{
					return 1;
				}

				// Equal servers keep no guaranteed order, since List.Sort is not stable.
				return 0;
			}
		}
	}
}
