/*
 * Resolves, once per instance, the distinguished names of the configuration containers that a
 * service's backend directory instance uses, and confirms that instance runs on this computer. The
 * constructor fills every field in turn, and the getters only return them. Most lookups share one
 * pattern: a key string goes to the backend's GetConfigurationContainerPath, the returned ADsPath
 * is parsed into an AdsPath, and only its DN is kept. One extra step probes the approval requests
 * container to record whether it holds any child objects, as a yes, no or unknown value.
 */
namespace Daldalio.Adaxes.BackupRestore
{
	using System;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Adsi.Search;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Utils.Adam;

	#region AdamInfo

	public class AdamInfo
	{
		#region Constructors.

		/// <summary>
		/// Throws ArgumentNullException for a null service. It throws BackupRestoreException when
		/// the instance can't be described or is on another computer. Exceptions from the later
		/// path lookups are not caught, so they propagate unchanged.
		/// </summary>
		public AdamInfo(IAdmService service)
		{
			if (service == null)
				throw new ArgumentNullException(nameof(service));

			// Reads the backend once and reuses it for every lookup below.
			IAdmServiceBackend backend = service.Backend;
			try
			{
				// Builds the instance description from the backend's DNS host name and port.
				this.instanceInfo = new AdamInstanceInfo
					(backend.DnsHostName, backend.PortNumber);
			}
			catch (AdamInstanceException exception)
			{
				// Only the message of the AdamInstanceException is carried into the
				// BackupRestoreException.
				throw new BackupRestoreException(exception.Message);
			}

			// Precondition: backup and restore only work against an instance on the local machine,
			// so this check runs before any container paths are resolved.
			if (!this.instanceInfo.IsOnCurrentComputer)
				throw new BackupRestoreException(Resources.Strings.
					BackupRestoreNotPossibleOnRemoteComputer);

			// Each block below follows the same pattern. Only the DN part of the returned ADsPath
			// is stored, so the server and provider prefixes are dropped.
			AdsPath replicatedPartition = new AdsPath(backend.GetConfigurationContainerPath
				("ReplicatedPartition"));
			this.replicatedPartitionDN = replicatedPartition.DN;

			AdsPath replicatedPartitionRootContainer = new AdsPath(backend.GetConfigurationContainerPath
				("ReplicatedPartitionRootContainer"));
			this.replicatedPartitionRootContainerDN = replicatedPartitionRootContainer.DN;

			AdsPath serviceSettings = new AdsPath(backend.GetConfigurationContainerPath
				("ServiceSettings"));
			this.serviceSettingsObjectDN = serviceSettings.DN;

			AdsPath accessControlRoles = new AdsPath(backend.GetConfigurationContainerPath
				("AccessControlRoles"));
			this.accessControlRolesBaseContainerDN = accessControlRoles.DN;

			AdsPath businessRules = new AdsPath(backend.GetConfigurationContainerPath
				("BusinessRules"));
			this.businessRulesBaseContainerDN = businessRules.DN;

			AdsPath businessUnits = new AdsPath(backend.GetConfigurationContainerPath
				("BusinessUnits"));
			this.businessUnitsBaseContainerDN = businessUnits.DN;

			AdsPath extendingObjects = new AdsPath(backend.GetConfigurationContainerPath
				("ExtendingObjects"));
			this.extendingObjectsBaseContainerDN = extendingObjects.DN;

			AdsPath managedDomains = new AdsPath(backend.GetConfigurationContainerPath
				("ManagedDomains"));
			this.managedDomainsBaseContainerDN = managedDomains.DN;

			AdsPath propertyPatterns = new AdsPath(backend.GetConfigurationContainerPath
				("PropertyPatterns"));
			this.propertyPatternsBaseContainerDN = propertyPatterns.DN;

			AdsPath customCommands = new AdsPath(backend.GetConfigurationContainerPath
				("CustomCommands"));
			this.customCommandsBaseContainerDN = customCommands.DN;

			// The key passed here is "WebUISetting", not the property's name.
			AdsPath webUISettings = new AdsPath(backend.GetConfigurationContainerPath
				("WebUISetting"));
			this.webUISettingsDN = webUISettings.DN;

			AdsPath smsSettings = new AdsPath(backend.GetConfigurationContainerPath
				("SmsSettings"));
			this.smsSettingsDN = smsSettings.DN;

			AdsPath passwordSelfService = new AdsPath(backend.GetConfigurationContainerPath
				("PasswordSelfService"));
			this.passwordSelfServiceDN = passwordSelfService.DN;

			AdsPath scheduledTasks = new AdsPath(backend.GetConfigurationContainerPath
				("ScheduledTasks"));
			this.scheduledTasksContainerDN = scheduledTasks.DN;

			AdsPath approvalRequests = new AdsPath(backend.GetConfigurationContainerPath
				("ApprovalRequests"));
			this.approvalRequestsContainerDN = approvalRequests.DN;

			AdsPath selfServiceClientSettings = new AdsPath(backend.GetConfigurationContainerPath
				("SelfServiceClientSettings"));
			this.selfServiceClientSettingsDN = selfServiceClientSettings.DN;

			AdsPath configurationObjectsRootContainer = new AdsPath(backend.GetConfigurationContainerPath
				("ConfigurationRoot"));
			this.configurationObjectsRootContainerDN = configurationObjectsRootContainer.DN;

			AdsPath configurationSetSettings = new AdsPath(backend.GetConfigurationContainerPath
				("ConfigurationSetSettings"));
			this.configurationSetSettingsDN = configurationSetSettings.DN;

			// Runs a live search rather than a path lookup, so it contacts the directory during
			// construction. It resolves the "ApprovalRequests" path itself and does not read
			// approvalRequestsContainerDN.
			this.containsApprovalRequests = GetContainsApprovalRequests(service);

			AdsPath localPartition = new AdsPath(backend.GetConfigurationContainerPath
				("LocalPartition"));
			this.localPartitionDN = localPartition.DN;

			AdsPath commandQueue = new AdsPath(backend.GetConfigurationContainerPath
				("CommandQueue"));
			this.commandQueueContainerDN = commandQueue.DN;

			AdsPath serviceLog = new AdsPath(backend.GetConfigurationContainerPath
				("ServiceLog"));
			this.serviceLogDN = serviceLog.DN;

			AdsPath cloudServices = new AdsPath(backend.GetConfigurationContainerPath
				("CloudServices"));
			this.cloudServicesContainerDN = cloudServices.DN;

			AdsPath reportsRoot = new AdsPath(backend.GetConfigurationContainerPath
				("ReportsRoot"));
			this.reportsRootDN = reportsRoot.DN;
			
			AdsPath clientsApp = new AdsPath(backend.GetConfigurationContainerPath
				("ClientAppsContainer"));
			this.clientAppsContainerDN = clientsApp.DN;
		}

		#endregion

		#region Public Properties.

		public AdamInstanceInfo InstanceInfo
		{
			get
			{
				return this.instanceInfo;
			}
		}

		public string AccessControlRolesBaseContainerDN
		{
			get
			{
				return this.accessControlRolesBaseContainerDN;
			}
		}

		public string BusinessRulesBaseContainerDN
		{
			get
			{
				return this.businessRulesBaseContainerDN;
			}
		}

		public string BusinessUnitsBaseContainerDN
		{
			get
			{
				return this.businessUnitsBaseContainerDN;
			}
		}
		public string ExtendingObjectsBaseContainerDN
		{
			get
			{
				return this.extendingObjectsBaseContainerDN;
			}
		}
		public string ManagedDomainsBaseContainerDN
		{
			get
			{
				return this.managedDomainsBaseContainerDN;
			}
		}

		public string PropertyPatternsBaseContainerDN
		{
			get
			{
				return this.propertyPatternsBaseContainerDN;
			}
		}

		public string ReplicatedPartitionDN
		{
			get
			{
				return this.replicatedPartitionDN;
			}
		}

		public string ReplicatedPartitionRootContainerDn
		{
			get
			{
				return this.replicatedPartitionRootContainerDN;
			}
		}

		public string ServiceSettingsObjectDN
		{
			get
			{
				return this.serviceSettingsObjectDN;
			}
		}

		public string CustomCommandsBaseContainerDN
		{
			get
			{
				return this.customCommandsBaseContainerDN;
			}
		}
		public string WebUISettingsDN
		{
			get
			{
				return this.webUISettingsDN;
			}
		}

		public string SmsSettingsDN
		{
			get
			{
				return this.smsSettingsDN;
			}
		}

		public string PasswordSelfServiceDN
		{
			get
			{
				return this.passwordSelfServiceDN;
			}
		}

		public string ScheduledTasksContainerDN
		{
			get
			{
				return this.scheduledTasksContainerDN;
			}
		}

		public string SelfServiceClientSettingsDN
		{
			get
			{
				return this.selfServiceClientSettingsDN;
			}
		}

		public string ApprovalRequestsContainerDN
		{
			get
			{
				return this.approvalRequestsContainerDN;
			}
		}
		public string ConfigurationObjectsRootContainerDn
		{
			get
			{
				return this.configurationObjectsRootContainerDN;
			}
		}

		public string ConfigurationSetSettingsDN
		{
			get
			{
				return this.configurationSetSettingsDN;
			}
		}

		/// <summary>
		/// True if the approval requests container had at least one direct child when this object
		/// was built, false if it had none, and null if the search failed with a COMException. The
		/// value is not refreshed later.
		/// </summary>
		public bool? ContainsApprovalRequests
		{
			get
			{
				return this.containsApprovalRequests;
			}
		}

		public string LocalPartitionDN
		{
			get
			{
				return this.localPartitionDN;
			}
		}

		public string CommandQueueContainerDN
		{
			get
			{
				return this.commandQueueContainerDN;
			}
		}

		public string ServiceLogDN
		{
			get
			{
				return this.serviceLogDN;
			}
		}
		
		public string CloudServicesContainerDN
		{
			get
			{
				return this.cloudServicesContainerDN;
			}
		}
		
		public string ReportsRootDN
		{
			get
			{
				return this.reportsRootDN;
			}
		}
		
		public string ClientAppsContainerDN
		{
			get
			{
				return this.clientAppsContainerDN;
			}
		}
		#endregion

		#region Private Methods.

		/// <summary>
		/// Opens the approval requests container as a searcher and runs a one-level search capped
		/// at one result. Only COMException is mapped to null. Any other exception, such as an
		/// InvalidCastException when the opened object is not a searcher, propagates.
		/// </summary>
		private static bool? GetContainsApprovalRequests(IAdmService service)
		{
			try
			{
				string approvalRequestsPath = service.Backend.GetConfigurationContainerPath
					("ApprovalRequests");

				IAdmDirectorySearcher searcher = (IAdmDirectorySearcher)
					service.OpenObject(approvalRequestsPath, null, null, 0);
				// One-level scope matches only the container's direct children, not the container
				// itself.
				searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
				// One hit is enough to answer the question, so the search stops after the first
				// result.
				searcher.SizeLimit = 1;
				// In LDAP, requesting the attribute list "1.1" asks the server to return no
				// attributes. Only the existence of entries matters here.
				searcher.SetPropertiesToLoad(new string[] {"1.1"});

				// The iterator is disposed when the result is read or the fetch throws.
				using (IAdmSearchResultIterator resultIterator = searcher.ExecuteSearch())
				{
					// With the size limit of 1, FetchAll returns zero or one result. Example: a
					// container with five requests yields a length of 1, so the method returns
					// true.
					return resultIterator.FetchAll().Length > 0;
				}
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Null means the answer is unknown, which is different from an empty container.
				return null;
			}
		}
		#endregion

		#region Private Fields.

		/// <summary>
		/// Host and port description of the local instance. It is set only after the
		/// IsOnCurrentComputer check passes.
		/// </summary>
		private readonly AdamInstanceInfo instanceInfo;
		private readonly string accessControlRolesBaseContainerDN;
		private readonly string businessRulesBaseContainerDN;
		private readonly string businessUnitsBaseContainerDN;
		private readonly string extendingObjectsBaseContainerDN;
		private readonly string managedDomainsBaseContainerDN;
		private readonly string propertyPatternsBaseContainerDN;
		private readonly string replicatedPartitionDN;
		private readonly string replicatedPartitionRootContainerDN;
		private readonly string serviceSettingsObjectDN;
		private readonly string customCommandsBaseContainerDN;
		private readonly string webUISettingsDN;
		private readonly string configurationObjectsRootContainerDN;
		private readonly string configurationSetSettingsDN;
		private readonly string smsSettingsDN;
		private readonly string passwordSelfServiceDN;
		private readonly string scheduledTasksContainerDN;
		private readonly string approvalRequestsContainerDN;
		private readonly string selfServiceClientSettingsDN;
		/// <summary>
		/// Nullable, so it can record the unknown case from the probe.
		/// </summary>
		private readonly bool? containsApprovalRequests;
		private readonly string localPartitionDN;
		private readonly string commandQueueContainerDN;
		private readonly string serviceLogDN;
		private readonly string cloudServicesContainerDN;
		private readonly string reportsRootDN;
		private readonly string clientAppsContainerDN;
		#endregion
	}

	#endregion AdamInfo
}
