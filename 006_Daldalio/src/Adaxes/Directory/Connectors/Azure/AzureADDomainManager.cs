/*
 * Connects Azure AD tenants as managed domains. It reads the tenant's organization record through
 * Microsoft Graph and turns it into directory info: GUID, SID, verified domains, naming context,
 * and Exchange and sync flags. From that it builds a managed domain whose status follows the local
 * object cache. Initialization saves each freshly read domain info, and when reading fails it
 * falls back to the last saved copy, so a failed domain still carries a name. Service-account
 * validation reuses the same organization lookup, refuses B2C tenants and then checks app
 * permissions, including Exchange Online when the tenant has an enabled Exchange plan.
 * Unregistering backs up the domain's stored data once and queues removal of its cached objects.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using ManagedDomainStatus = Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal class AzureADDomainManager : DirectoryConnectorDomainManager<AzureADDirectoryConnector>
	{
		public AzureADDomainManager(AzureADDirectoryConnector connector)
			: base(connector)
		{
		}

		public override ManagedDomain InitializeDomain(string domainName, DomainConnectionInfoBase connectionInfo,
			ManagedDomainSettings settings)
		{
			// The cast sits outside the try, so a connection info of any other type throws
			// InvalidCastException directly rather than a DomainInitializationException.
			AzureADDomainConnectionInfo cInfo = (AzureADDomainConnectionInfo)connectionInfo;
			AzureADDomainDirectoryInfo domainInfo;
			try
			{
				// GetDomainInfo calls Graph and, for Exchange tenants, Exchange Online; any
				// failure from here down to the return goes to the catch block.
				domainInfo = GetDomainInfo(cInfo);
				// Saved before the cache status is checked so that the catch block of a later
				// failed call can reload this info by domain name.
				SaveLastKnownDomainInfo(domainInfo);

				// Built as operating first only so the backend store can be opened for it; it is
				// replaced below when the cache is still initializing or has failed.
				AzureADManagedDomain managedDomain = new AzureADManagedDomain(domainInfo,
					ManagedDomainStatusInfo.GetOperating(), cInfo.AzureDomainCredential,
					(AzureADManagedDomainSettings)settings);

				var backendStore = new AzureADObjectBackendStore(managedDomain);
				AzureADDomainCacheStatus cacheStatus = backendStore.GetCacheStatus();
				// Initializing maps to a caching status, and Error maps to inactive with
				// Unavailable and the cache's error; any other cache status keeps the operating
				// domain.
				if (cacheStatus.StatusType == AzureADDomainCacheStatusType.Initializing)
				{
					managedDomain = new AzureADManagedDomain(domainInfo,
						ManagedDomainStatusInfo.CreateCaching(), cInfo.AzureDomainCredential,
						(AzureADManagedDomainSettings)settings);
				}
				else if (cacheStatus.StatusType == AzureADDomainCacheStatusType.Error)
				{
					managedDomain = new AzureADManagedDomain(domainInfo,
						ManagedDomainStatusInfo.GetInactive(cacheStatus.Error,
							ManagedDomainStatus.Unavailable),
						cInfo.AzureDomainCredential, (AzureADManagedDomainSettings)settings);
				}

				return managedDomain;
			}
			catch (Exception e)
			{
				// Falls back to the info saved by an earlier successful call; if none exists or it
				// is of another type, a bare info holding only the requested name is used.
				domainInfo = TryLoadLastKnownDomainInfo(domainName) as AzureADDomainDirectoryInfo;
				if (domainInfo == null)
				{
					domainInfo = new AzureADDomainDirectoryInfo { DomainName = domainName };
				}

				AzureADManagedDomain failedDomain = new AzureADManagedDomain(domainInfo,
					ManagedDomainStatusInfo.GetInactive(e), cInfo.AzureDomainCredential,
					(AzureADManagedDomainSettings)settings);

				// The thrown exception carries an inactive domain built from the fallback info, so
				// the failure is reported together with a domain object.
				throw new DomainInitializationException(e.Message, e.InnerException, failedDomain);
			}
		}

		public override ManagedForest CreateForest(ManagedDomain domain)
		{
			// The forest takes the domain's forest name, which GetDomainInfo sets to the tenant's
			// initial domain.
			return new AzureADManagedForest(new ForestDirectoryInfo(domain.ForestName));
		}

		public override IVerifyCredentialResult ValidateServiceAccount(
			DomainConnectionInfoBase connectionInfo)
		{
			ExceptionHelper.ThrowIfNull(connectionInfo, nameof(connectionInfo));

			AzureADDomainConnectionInfo cInfo = connectionInfo as AzureADDomainConnectionInfo;

			Microsoft.Graph.Beta.GraphServiceClient graphServiceClient;
			// A failure to create the Graph client is returned as an invalid-credential result
			// instead of being thrown.
			try
			{
				graphServiceClient = Connector.ClientProvider.CreateNew(cInfo);
			}
			catch (Exception e)
			{
				return new InvalidCredentialResult(e);
			}

			string appId = cInfo.AzureDomainCredential.ApplicationId;
			// Unlike client creation, errors from the organization lookup propagate as exceptions.
			Microsoft.Graph.Beta.Models.Organization organization = GetOrganization(appId, graphServiceClient);
			// B2C tenants are refused before any permission check runs.
			if (IsB2CTenant(organization))
			{
				throw new UnwillingToPerformException(DirectoryStrings.AzureB2CTenantsNotSupported);
			}

			bool hasExchangeServices = GetHasExchangeServices(organization);
			M365AppSecretTenantCredential tenantCredential = new M365AppSecretTenantCredential(
				cInfo.AzureDomainCredential.ApplicationId,
				AdsiConvert.ConvertToSecureString(cInfo.AzureDomainCredential.Secret),
				cInfo.AzureDomainCredential.TenantId,
				organization.DisplayName);

			// TenantId must parse as a GUID; otherwise the Guid constructor throws
			// FormatException.
			ExchangeOnlinePSCommandExecutorParams executorParams = new ExchangeOnlinePSCommandExecutorParams(
				new Guid(cInfo.AzureDomainCredential.TenantId),
				GetInitialDomainName(organization.VerifiedDomains),
				tenantCredential,
				new M365NationalCloudInfo(cInfo.NationalCloud));

			AzureADDomainAppRightsValidator appRightsValidator = new AzureADDomainAppRightsValidator(appId,
				graphServiceClient, executorParams);

			try
			{
				// Exchange permissions are checked only when the tenant has an enabled Exchange
				// plan; an UnauthorizedAccessException becomes a missing-permissions result.
				return appRightsValidator.Validate(hasExchangeServices);
			}
			catch (UnauthorizedAccessException e)
			{
				return new MissingPermissionsResult(e);
			}
		}

		public override bool IsDomainDataOutdated(ManagedDomain domain)
		{
			// Azure AD domain data is never reported as outdated by this check.
			return false;
		}

		public override void OnDomainUnregistered(ManagedDomain domain)
		{
			AzureADObjectBackendStore backendStore =
				new AzureADObjectBackendStore((AzureADManagedDomain)domain);
			// A backup is made only if the domain object exists in the store and no backup is held
			// for that name yet, so an existing backup is not overwritten.
			if (backendStore.HasDomainDnsObj()
				&& !ManageDomainBackupsStore.HasAzureADDomainData(backendStore.ManagedDomain.Name))
			{
				ManageDomainBackupsStore.BackupAzureADDomainData(backendStore.ManagedDomain.Name);
			}

			// Deletion of everything under the domain's DN is queued whether or not a backup was
			// made.
			BackendObjectAsyncRemover.ForReplicatedPartition.DeleteObjectsAsync(
				backendStore.DomainDnsDN);
		}

		public AzureADDomainDirectoryInfo GetDomainInfo(
			AzureADDomainConnectionInfo connectionInfo)
		{
			Microsoft.Graph.Beta.GraphServiceClient graphServiceClient = Connector.ClientProvider.CreateNew(connectionInfo);
			Microsoft.Graph.Beta.Models.Organization organization = GetOrganization(
				connectionInfo.AzureDomainCredential.ApplicationId,
				graphServiceClient);

			AzureADDomainDirectoryInfo domainInfo = new AzureADDomainDirectoryInfo();

			// The SID is derived from the GUID, so both are fixed by the organization ID.
			domainInfo.Guid = AzureADUtils.ToObjectGuid(organization.Id);
			domainInfo.Sid = AzureADUtils.ToObjectSid(domainInfo.Guid);

			domainInfo.VerifiedDomains = CreateVerifiedDomains(organization.VerifiedDomains);
			// Domain and forest names both use the initial domain, which CreateVerifiedDomains
			// fills with the first listed name when no domain is flagged initial.
			domainInfo.DomainName = domainInfo.VerifiedDomains.InitialDomain;
			domainInfo.ForestName = domainInfo.VerifiedDomains.InitialDomain;
			domainInfo.DefaultNamingContext = Transform.CreateDefaultNamingContext(domainInfo.DomainName);

			domainInfo.TenantName = organization.DisplayName;
			domainInfo.HasExchangeServices = false;
			// HasExchangeServices ends true when the plan is enabled and the test either succeeds
			// or fails with any error other than NotBoundToTenant; it stays false with no enabled
			// plan or on a NotBoundToTenant error.
			if (GetHasExchangeServices(organization))
			{
				try
				{
					TestExchangeOnlineConnection(organization, connectionInfo);
					domainInfo.HasExchangeServices = true;
				}
				catch (M365Exception me) when (me.Code == M365ErrorCode.NotBoundToTenant)
				{
					domainInfo.HasExchangeServices = false;
				}
				catch (Exception)
				{
					// Technical exchange related exceptions should not lead to the unable to connect to domain errors.
					domainInfo.HasExchangeServices = true;
				}
			}

			// A missing sync flag counts as false.
			domainInfo.OnPremiseSyncEnabled = organization.OnPremisesSyncEnabled.GetValueOrDefault();

			return domainInfo;
		}

		/// <summary>
		/// Synchronously loads the organization list and returns its first entry. On access denied
		/// it asks whether the app lacks user read/write permission; only a definite no produces a
		/// clearer error naming the app, and otherwise the original COM exception is rethrown. A
		/// null or empty list throws a no-company-info error.
		/// </summary>
		private static Microsoft.Graph.Beta.Models.Organization GetOrganization(string applicationId, Microsoft.Graph.Beta.GraphServiceClient graphServiceClient)
		{
			Microsoft.Graph.Beta.Models.OrganizationCollectionResponse organizationCollection;
			try
			{
				organizationCollection = AzureADExtensions.ExecuteSync(
					AzureADExtensions.ToComException(graphServiceClient.Organization.GetAsync()));
			}
			catch (COMException e) when (e.HResult == Interop.ComHresult.E_ACCESSDENIED)
			{
				AzureADDomainAppRightsValidator appRightsValidator =
					new AzureADDomainAppRightsValidator(applicationId, graphServiceClient);
				bool? hasUserReadWritePermission = appRightsValidator.HasUserReadWritePermission();
				// A null answer means the permission state is unknown, which falls through to the
				// rethrow.
				if (hasUserReadWritePermission.HasValue && !hasUserReadWritePermission.Value)
				{
					Microsoft.Graph.Beta.Models.ServicePrincipal principal = GetServicePrincipal(applicationId, graphServiceClient);
					throw new DirectoryComException(
						string.Format(CultureInfo.CurrentCulture,
							AccessControlStrings.ErrorAppNeedsUserReadWriteAllPermission,
							principal.AppDisplayName));
				}

				throw;
			}

			if (organizationCollection?.Value == null || organizationCollection.Value.Count == 0)
			{
				throw new DirectoryComException(Microsoft365Strings.ErrorLoadTenantNoCompanyInfo);
			}

			return organizationCollection.Value[0];
		}

		private static bool IsB2CTenant(Microsoft.Graph.Beta.Models.Organization organization)
		{
			// Compared case-insensitively against the tenant type value reported by Graph.
			return StringComparer.OrdinalIgnoreCase.Equals(organization.TenantType, "AAD B2C");
		}

		/// <summary>
		/// Opens and tests an Exchange Online PowerShell session with the app secret; a PowerShell
		/// RuntimeException is rethrown as DirectoryComException that keeps its message and uses a
		/// fixed HRESULT.
		/// </summary>
		private static void TestExchangeOnlineConnection(Microsoft.Graph.Beta.Models.Organization organization, AzureADDomainConnectionInfo connectionInfo)
		{
			M365AppSecretTenantCredential tenantCredential = new M365AppSecretTenantCredential(
				connectionInfo.AzureDomainCredential.ApplicationId,
				AdsiConvert.ConvertToSecureString(connectionInfo.AzureDomainCredential.Secret),
				connectionInfo.AzureDomainCredential.TenantId,
				organization.DisplayName);

			ExchangeOnlinePSCommandExecutorParams executorParams = new ExchangeOnlinePSCommandExecutorParams(
				new Guid(connectionInfo.AzureDomainCredential.TenantId),
				GetInitialDomainName(organization.VerifiedDomains),
				tenantCredential,
				new M365NationalCloudInfo(connectionInfo.NationalCloud));

			try
			{
				IPowerShellCommandExecutor executor = ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(executorParams);
				// The executor is disposed whether the test passes or throws.
				using (executor)
				{
					executor.Test();
				}
			}
			catch (RuntimeException e)
			{
				throw new DirectoryComException(e.Message, unchecked((int)0x80004005));
			}
		}

		/// <summary>
		/// True only when some assigned plan has service "exchange" and capability status
		/// "Enabled", both compared case-insensitively; a null plan list gives false. Example:
		/// plans [exchange/Suspended, exchange/Enabled] return true on the second one.
		/// </summary>
		private static bool GetHasExchangeServices(Microsoft.Graph.Beta.Models.Organization organization)
		{
			if (organization.AssignedPlans == null)
			{
				return false;
			}

			foreach (Microsoft.Graph.Beta.Models.AssignedPlan assignedPlan in organization.AssignedPlans)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(assignedPlan.CapabilityStatus, "Enabled")
					&& StringComparer.OrdinalIgnoreCase.Equals(assignedPlan.Service, "exchange"))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the name of the first domain whose IsInitial is true; null flags are skipped,
		/// and null is returned if none matches, with no fallback to the first name as in
		/// CreateVerifiedDomains.
		/// </summary>
		private static string GetInitialDomainName(System.Collections.Generic.IEnumerable<Microsoft.Graph.Beta.Models.VerifiedDomain> domains)
		{
			foreach (Microsoft.Graph.Beta.Models.VerifiedDomain verifiedDomain in domains)
			{
				if (verifiedDomain.IsInitial.HasValue)
				{
					if (verifiedDomain.IsInitial.Value)
					{
						return verifiedDomain.Name;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Collects every name. When several domains are flagged default or initial, the last one
		/// wins, and a missing flag falls back to the first listed name. Example: [a initial, b
		/// default, c initial] gives default b and initial c; with no flags both become a. An empty
		/// list leaves both null.
		/// </summary>
		private static AzureADVerifiedDomains CreateVerifiedDomains(System.Collections.Generic.IEnumerable<Microsoft.Graph.Beta.Models.VerifiedDomain> domains)
		{
			var names = new System.Collections.Generic.List<string>();
			string initialDomainName = null;
			string defaultDomainName = null;
			foreach (Microsoft.Graph.Beta.Models.VerifiedDomain domain in domains)
			{
				if (domain.IsDefault.GetValueOrDefault())
				{
					defaultDomainName = domain.Name;
				}

				if (domain.IsInitial.GetValueOrDefault())
				{
					initialDomainName = domain.Name;
				}

				names.Add(domain.Name);
			}

			if (defaultDomainName == null && names.Count > 0)
			{
				defaultDomainName = names[0];
			}
			if (initialDomainName == null && names.Count > 0)
			{
				initialDomainName = names[0];
			}

			return new AzureADVerifiedDomains(names.ToArray(), defaultDomainName, initialDomainName);
		}

		private static Microsoft.Graph.Beta.Models.ServicePrincipal GetServicePrincipal(string applicationId,
			Microsoft.Graph.Beta.GraphServiceClient graphServiceClient)
		{
			// Single quotes in the app ID are doubled so the OData filter literal stays intact; a
			// null ID yields an empty literal.
			string filter = $"appId eq '{applicationId?.Replace("'", "''")}'";
			Microsoft.Graph.Beta.Models.ServicePrincipalCollectionResponse principalCollection =
				AzureADExtensions.ExecuteSync(AzureADExtensions.ToComException(graphServiceClient.ServicePrincipals.GetAsync(
					(config) => { config.QueryParameters.Filter = filter; })));

			// Anything other than exactly one match returns null, including duplicate matches.
			if (principalCollection?.Value == null || principalCollection.Value.Count != 1)
			{
				return null;
			}

			return principalCollection.Value[0];
		}
	}
}
