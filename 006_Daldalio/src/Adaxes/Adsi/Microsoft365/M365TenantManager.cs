/*
 * Manages Microsoft 365 tenants stored as adm-O365Tenant objects one level below the
 * CloudServicesO365 container. It registers tenants, changes their credentials and refreshes their
 * data from the cloud. Registration and credential changes follow one path: CreateM365Credential,
 * then CheckCredentialAndLoadTenantInfo (an API call that adds the app display name and can check
 * permissions), then a tenant Id comparison, then a save. Refreshes run manually, asynchronously,
 * or through a periodic task every six hours; each one re-reads the stored tenant, merges fresh
 * cloud data in ReloadTenantFromCloud, and saves. The shared Instance is built lazily under a lock
 * and disposed on service shutdown, which unregisters the periodic task and disposes the cache.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal sealed class M365TenantManager : IM365TenantManager, IDisposable
{
	/// <summary>
	/// Used only when Instance builds the shared manager; other constructions pass their own
	/// period.
	/// </summary>
	private static readonly TimeSpan defaultReloadTenantPeriod = TimeSpan.FromHours(6);
	private static readonly object instanceSyncRoot = new object();

	private readonly IM365ApiFactory apiFactory;
	private readonly ReloadM365TenantTask reloadTenantTask;

	private readonly M365TenantCache cache;

	private static M365TenantManager? instance = null;

	/// <summary>
	/// Registers the periodic reload right away, so every constructed manager keeps reloading
	/// tenants until Dispose unregisters the task.
	/// </summary>
	public M365TenantManager(IM365ApiFactory apiFactory,  TimeSpan reloadTenantPeriod)
	{
		this.apiFactory = apiFactory;

		this.cache = new M365TenantCache();
		this.reloadTenantTask = new ReloadM365TenantTask(this);
		TaskManager.Instance.RegisterPeriodicalTask(reloadTenantTask, reloadTenantPeriod);
	}

	public IM365TenantCache Cache => cache;

	/// <summary>
	/// Only existence matters, so the search stops after one result and loads no properties.
	/// </summary>
	public bool HasTenants()
	{
		DirectorySearcher searcher = new DirectorySearcherBuilder()
			.BaseObjectPath(BackendInfo.GetContainerPath("CloudServicesO365"))
			.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
			.SizeLimit(1)
			.DoNotLoadProperties()
			.Criteria(new Criteria().AddType("adm-O365Tenant"))
			.Build();
		try
		{
			using var iterator = searcher.ExecuteSearch();
			var results = iterator.FetchAll();
			return results.Length != 0;
		}
		catch (COMException e) when (e.ErrorCode == ComHresult.FromWin32(8240))
		{
			return false;
		}
	}

	/// <summary>
	/// The check happens only when the container exposes IAdmAllowedOperationsInfo; any other
	/// container passes without a check. The type name is matched case-insensitively.
	/// </summary>
	public void EnsureCanRegisterTenant(IADsContainer m365Container)
	{
		if (m365Container is IAdmAllowedOperationsInfo allowedInfo)
		{
			bool canCreateTenant = Array.Exists((string[])allowedInfo.ObjectTypesAllowedToCreate,
				x => StringComparer.OrdinalIgnoreCase.Equals(x, "adm-O365Tenant"));
			if (!canCreateTenant)
			{
				throw new ComExceptionBuilder(unchecked((int) 0x80070005)).CreateException();
			}
		}
	}

	/// <summary>
	/// Re-reads all tenants from the directory on every call. Tenants come in ascending
	/// adm-Priority order, so the lowest-priority value whose scope contains the object wins; null
	/// means no scope matches.
	/// </summary>
	public M365Tenant? GetAssociatedTenant(IAdmObject admObject)
	{
		var tenants = LoadTenantsFromDirectory();
		foreach (var tenant in tenants)
		{
			if (tenant.AssociatedObjectsScope.IsInScope(admObject))
			{
				return tenant;
			}
		}

		return null;
	}

	public IList<M365Tenant> GetRegisteredTenants()
	{
		var tenants = LoadTenantsFromDirectory();
		return tenants;
	}

	/// <summary>
	/// Steps run in this order: require a credential, convert it, load the existing tenants, query
	/// the cloud, reject a duplicate tenant Id, and only then create the object. checkOnly is
	/// passed as checkPermissions, so account rights are verified only in check-only mode. In that
	/// mode nothing is written and the result is null.
	/// </summary>
	public IAdmM365Tenant RegisterTenant(IADsContainer m365Container, IAdmM365TenantRegistrationParams registrationParams, bool checkOnly)
	{
		if (registrationParams.Credential is null)
		{
			throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, nameof(registrationParams.Credential)), nameof(registrationParams));
		}

		M365TenantCredential credential = CreateM365Credential(registrationParams.Credential);

		var registeredTenants = LoadTenantsFromDirectory();

		M365ApiParameters parameters = new M365ApiParameters(credential, registrationParams.NationalCloud, CreateM365ApiOptions.ResetAuthTokenCache);
		var tenant = CheckCredentialAndLoadTenantInfo(parameters, checkOnly);

		foreach (var registeredTenant in registeredTenants)
		{
			// Duplicates are detected by cloud tenant Id, not by name. The message template
			// depends on the kind of credential given.
			if (registeredTenant.Id == tenant.Id)
			{
				var errorTemplate = credential is M365UsernamePwdTenantCredential
										? Microsoft365Strings.ErrorUserBelongToManagedTenantTemplate
										: Microsoft365Strings.ErrorTenantWithSameIdManagedTemplate;
				throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, errorTemplate,
						registeredTenant.Name),
					ComHresult.FromWin32(8245));
			}
		}

		if (checkOnly)
		{
			return null;
		}

		// If the cloud name is taken, case-insensitively, the tenant is rebuilt with the new name;
		// every other setting is copied, and the converted credential is attached.
		string actualName = GenerateUniqueName(tenant.Name, registeredTenants);

		if (!StringComparer.OrdinalIgnoreCase.Equals(actualName, tenant.Name))
		{
			tenant = new M365Tenant(tenant.Id,
			                        actualName,
			                        tenant.AssociatedObjectsScope,
			                        tenant.CompanyInfo,
			                        tenant.Priority,
			                        tenant.SynchronizePasswords,
			                        tenant.DisplayTemporaryPasswords,
			                        tenant.EmailTemporaryPasswords,
			                        tenant.TemporaryPasswordsRecipients,
			                        tenant.Skus,
			                        tenant.Domains,
			                        tenant.EnableRemoteMailboxes,
			                        tenant.RemoteMailboxesRemoteRoutingAddress,
			                        tenant.DisableRemoteMailboxes,
			                        tenant.SourceAnchor,
			                        tenant.NationalCloud,
			                        tenant.PreCreateSyncedObjectEnabled)
			         {
				         Credential = credential
			         };
		}

		// The object is named cn=<unique name>. SaveToAdmObject gets true so credential attributes
		// are written for the new object, and then the stamping task object is ensured.
		var admObject = (IAdmObject) m365Container.Create("adm-O365Tenant", new Rdn("cn", tenant.Name).ToString());
		tenant.SaveToAdmObject(admObject, true);
		tenant.EnsureStampingTaskObjectCreated();
		return (IAdmM365Tenant) admObject;
	}

	/// <summary>
	/// Null when nothing is stored, or when the stored type is unknown or cannot be parsed.
	/// </summary>
	public IAdmM365TenantCredential? GetTenantCredential(IAdmObject tenantAdmObject)
	{
		return M365TenantCredential.Load(tenantAdmObject)?.ToAdmCredential();
	}

	/// <summary>
	/// Validates the new credential against the cloud using the stored tenant's national cloud. A
	/// stored Id of Guid.Empty skips the Id match. Only the credential is saved, and then the cache
	/// is reset so later reads see it.
	/// </summary>
	public void SetTenantCredential(IAdmObject tenantAdmObject, IAdmM365TenantCredential newAdmCredential, bool checkOnly)
	{
		M365Tenant tenant = new M365Tenant(AdsiHelper.GetPipelined(tenantAdmObject, false));

		var credential = CreateM365Credential(newAdmCredential);

		M365ApiParameters parameters = new M365ApiParameters(credential, tenant.NationalCloud, CreateM365ApiOptions.ResetAuthTokenCache);
		var loadedTenant = CheckCredentialAndLoadTenantInfo(parameters, checkOnly);
		// Guards against replacing the credential with one from a different tenant; the error text
		// depends on whether the loaded credential is an app secret.
		if (tenant.Id != Guid.Empty && loadedTenant.Id != tenant.Id)
		{
			throw new DirectoryComException(loadedTenant.Credential is M365AppSecretTenantCredential
						                        ? Microsoft365Strings.ErrorAppNotBelongTenant
						                        : Microsoft365Strings.ErrorAccountNotBelongTenant,
			                                ComHresult.FromWin32(8245));
		}

		if (checkOnly)
		{
			return;
		}

		tenant.Credential = loadedTenant.Credential;
		tenant.SaveCredential(tenantAdmObject);

		Cache.Reset();
	}  

	/// <summary>
	/// The credential attributes are recreated only when the reloaded credential differs from the
	/// stored one. For app secrets this happens when the looked-up display name changed.
	/// </summary>
	public void ReloadTenantData(IAdmObject tenantAdmObject)
	{
		M365Tenant existentTenant = new M365Tenant(AdsiHelper.GetPipelined(tenantAdmObject, false));

		var newTenant = ReloadTenantFromCloud(existentTenant);

		bool recreateCredentialAttributes = !newTenant.Credential.Equals(existentTenant.Credential);
		newTenant.SaveToAdmObject(tenantAdmObject, recreateCredentialAttributes);
	}

	/// <summary>
	/// Uses a fresh task instance run once by TaskManager, separate from the periodically
	/// registered one.
	/// </summary>
	public void ReloadTenantsDataAsync()
	{
		var task = new ReloadM365TenantTask(this);
		TaskManager.Instance.ExecuteTaskAsync(task);
	}

	public IDirectoryChangesTracker CreateAssociatedObjectChangesTracker()
	{
		return new M365TenantAssociatedObjectChangesTracker(BackendInfo.GetContainerPath("CloudServicesO365"));
	}

	public void Dispose()
	{
		TaskManager.Instance.UnregisterPeriodicalTask(reloadTenantTask);
		cache.Dispose();
	}

	/// <summary>
	/// Double-checked locking. The memory barrier makes the fully constructed manager visible
	/// before the reference is published. The shutdown handler is attached only inside the inner
	/// null check, so it is subscribed once.
	/// </summary>
	public static M365TenantManager Instance
	{
		get
		{
			if (instance == null)
			{
				lock(instanceSyncRoot)
				{
					if (instance == null)
					{
						var tmp = new M365TenantManager(M365ApiFactory.Instance, defaultReloadTenantPeriod);
						Thread.MemoryBarrier();
						instance = tmp;

						Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
					}
				}

			}

			return instance;
		}
	}

	/// <summary>
	/// Tenants whose object fails to bind or construct are skipped silently. The result keeps the
	/// search order, which is ascending adm-Priority.
	/// </summary>
	internal static IList<M365Tenant> LoadTenantsFromDirectory()
	{
		var rawTenants = FindRegisteredTenants();
		
		List<M365Tenant> tenants = new List<M365Tenant>(rawTenants.Length);
		foreach (var rawTenant in rawTenants)
		{
			try
			{
				var admObject = AdmObjectBinder.BindToObject(rawTenant);
				var tenant = new M365Tenant(admObject);
				tenants.Add(tenant);
			}
			catch (Exception)
			{
			}
		}

		return tenants;
	}

	/// <summary>
	/// Merges cloud data with local settings. The cloud supplies the Id, company info, SKUs,
	/// domains and an enriched credential. The name, scope, priority, password options, remote
	/// mailbox settings, source anchor, national cloud and pre-create flag all come from the stored
	/// tenant.
	/// </summary>
	private M365Tenant ReloadTenantFromCloud(M365Tenant existentTenant)
	{
		M365Tenant newTenant;

		IM365Api api = apiFactory.CreateApi(existentTenant.GetApiParameters());
		using (api)
		{
			newTenant = api.GetTenantInfo();
			newTenant.Credential = LoadCredentialAdditionalData(existentTenant.Credential, api);
		}

		// SKUs are matched to stored ones by part number, case-insensitively. Stored SKUs that the
		// cloud no longer reports are dropped.
		List<M365Sku> newSkus = new List<M365Sku>();
		foreach (var loadedSku in newTenant.Skus)
		{
			var existentSku = existentTenant.Skus.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.SkuPartNumber, loadedSku.SkuPartNumber));

			List<AdmM365Service> newServices = new List<AdmM365Service>(loadedSku.Services.Count);
			foreach (var loadedService in loadedSku.Services)
			{
				string name = loadedService.ServiceName;
				bool autoAssignable = loadedService.AutoAssignable;

				// If the SKU is new, every service is enabled. If the SKU is known,
				// auto-assignable services are enabled and other services keep their stored state;
				// such a service that wasn't stored before is disabled. For example, a
				// non-auto-assignable service stored as disabled stays disabled.
				bool enabled;
				string? customDisplayName = null;
				if (existentSku is null)
				{
					enabled = true;
				}
				else
				{
					AdmM365Service? existentService = existentSku.Services.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.ServiceName, loadedService.ServiceName));

					if (!autoAssignable)
					{
						enabled = existentService != null && existentService.Enabled;
					}
					else
					{
						enabled = true;
					}

					if (existentService != null)
					{
						customDisplayName = existentService.CustomDisplayName;
					}
				}

				AdmM365Service newService = new AdmM365Service(name, enabled, autoAssignable);
				if (!String.IsNullOrEmpty(customDisplayName))
				{
					newService.CustomDisplayName = customDisplayName;
				}

				newServices.Add(newService);
			}

			// A SKU not seen before starts disabled. A known SKU keeps its enabled flag and custom
			// display name.
			M365Sku newSku = new M365Sku(skuId: loadedSku.SkuId,
			                             accountSkuId: loadedSku.AccountSkuId,
			                             skuPartNumber: loadedSku.SkuPartNumber,
			                             totalUnits: loadedSku.TotalUnits,
			                             consumedUnits: loadedSku.ConsumedUnits,
			                             customDisplayName: existentSku?.CustomDisplayName,
			                             enabled: existentSku is not null && existentSku.Enabled,
			                             services: newServices);
			newSkus.Add(newSku);
		}

		M365Tenant tenant = new M365Tenant(id: newTenant.Id,
		                                   name: existentTenant.Name,
		                                   associatedObjectsScope: existentTenant.AssociatedObjectsScope,
		                                   companyInfo: newTenant.CompanyInfo,
		                                   priority: existentTenant.Priority,
		                                   synchronizePasswords: existentTenant.SynchronizePasswords,
		                                   displayTemporaryPasswords: existentTenant.DisplayTemporaryPasswords,
		                                   emailTemporaryPasswords: existentTenant.EmailTemporaryPasswords,
		                                   temporaryPasswordsRecipients: existentTenant.TemporaryPasswordsRecipients,
		                                   skus: newSkus,
		                                   domains: newTenant.Domains,
										   enableRemoteMailboxes: existentTenant.EnableRemoteMailboxes,
		                                   remoteMailboxesRemoteRoutingAddress: existentTenant.RemoteMailboxesRemoteRoutingAddress,
		                                   disableRemoteMailboxes: existentTenant.DisableRemoteMailboxes,
		                                   sourceAnchor: existentTenant.SourceAnchor,
		                                   nationalCloud: existentTenant.NationalCloud,
		                                   preCreateSyncedObjectEnabled: existentTenant.PreCreateSyncedObjectEnabled)
		                 {
			                 Credential = newTenant.Credential
		                 };

		return tenant;
	}

	/// <summary>
	/// Enriches the credential before reading tenant info. The permission check needs to know
	/// whether the tenant has an Exchange service. The API object is disposed before returning.
	/// </summary>
	private M365Tenant CheckCredentialAndLoadTenantInfo(M365ApiParameters apiParams, bool checkPermissions)
	{
		M365Tenant tenant;
		var api = apiFactory.CreateApi(apiParams);
		using (api)
		{
			var credential = LoadCredentialAdditionalData(apiParams.Credential, api);
			tenant = api.GetTenantInfo();

			if (checkPermissions)
			{
				EnsureUserHasNecessaryPermissions(api, credential, tenant.HasExchangeService());
			}

			tenant.Credential = credential;
		}

		return tenant;
	}

	/// <summary>
	/// Only app-secret credentials change. If the display name lookup throws M365Exception or
	/// returns empty, the AppId is used as the name. A new instance is returned, and other
	/// credential types come back as passed in.
	/// </summary>
	private static M365TenantCredential LoadCredentialAdditionalData(M365TenantCredential credential, IM365Api api)
	{
		if (credential is M365AppSecretTenantCredential appSecretCredential)
		{
			string? appDisplayName;
			try
			{
				appDisplayName = api.GetAppDisplayName(appSecretCredential.AppId);
			}
			catch (M365Exception)
			{
				// unable to get app name. Seems, there is no permissions 'Application.Read.All'.
				// the app name will be loaded at next reload of tenant's data
				appDisplayName = null;
			}

			if (string.IsNullOrEmpty(appDisplayName))
			{
				appDisplayName = appSecretCredential.AppId;
			}

			return new M365AppSecretTenantCredential(appSecretCredential.AppId, appSecretCredential.GetSecret(), appSecretCredential.TenantId, appDisplayName);
		}

		return credential;
	}

	/// <summary>
	/// Username credentials must hold management rights, which otherwise raises a COM error.
	/// App-secret credentials go through the rights validator, whose failure is converted to an
	/// exception. Any other credential type passes without a check.
	/// </summary>
	private static void EnsureUserHasNecessaryPermissions(IM365Api im365Api, M365TenantCredential credential, bool hasExchangeService)
	{
		if (credential is M365UsernamePwdTenantCredential userCredential)
		{

			if (!im365Api.DoesUserAccountHasManagementRights(userCredential.Username))
			{
				throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, Microsoft365Strings.ErrorAccountIsNotMemberAdminRolesTemplate, userCredential.Username),
				                                ComHresult.FromWin32(1313));
			}
		}
		else if (credential is M365AppSecretTenantCredential appSecretCredential)
		{
			var validator = im365Api.GetRightsValidator(appSecretCredential);
			EntraIdAppRightsValidateResult result = validator.Validate(hasExchangeService);
			if (!result.Succeeded)
			{
				throw result.ToException(true);
			}
		}
	}

	/// <summary>
	/// Tries the name unchanged and then appends 1, 2, … until no registered tenant has it,
	/// comparing case-insensitively. For example, if "Tenant" and "Tenant1" exist, the result is
	/// "Tenant2". The loop ends because the list is finite.
	/// </summary>
	private static string GenerateUniqueName(string originalName, IList<M365Tenant> registeredTenants)
	{
		int i = 0;
		while (true)
		{
			string generatedName;
			if (i == 0)
			{
				generatedName = originalName;
			}
			else
			{
				generatedName = originalName + i.ToString(CultureInfo.InvariantCulture);
			}

			bool exists = registeredTenants.Any(x => StringComparer.OrdinalIgnoreCase.Equals(x.Name, generatedName));

			if (!exists)
			{
				return generatedName;
			}

			++i;
		}
	}

	/// <summary>
	/// Loads only objectClass and objectGuid, which is enough to bind each result later. Results
	/// are sorted by ascending adm-Priority, which gives tenant lookup its precedence.
	/// </summary>
	private static AdmSearchResult[] FindRegisteredTenants()
	{
		var searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("CloudServicesO365"))
			.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
			.Sort(new AdmSortOption("adm-Priority", AdmSortDirection.Ascending))
			.AddPropertiesToLoad("objectClass",
								 "objectGuid")
			.Criteria(new Criteria().AddType("adm-O365Tenant"))
			.Build();
		try
		{
			using var iterator = searcher.ExecuteSearch();
			return iterator.FetchAll();
		}
		catch (COMException e) when (e.ErrorCode == ComHresult.FromWin32(8240))
		{
			return Array.Empty<AdmSearchResult>();
		}
	}
	
	/// <summary>
	/// Converts the ADSI-side credential and casts it according to its declared type. A username
	/// must be non-empty, but the password isn't checked. The AppId and TenantId must not be blank
	/// and are trimmed. The display name starts as null, to be filled by
	/// LoadCredentialAdditionalData.
	/// </summary>
	private static M365TenantCredential CreateM365Credential(IAdmM365TenantCredential admCredential)
	{
		switch (admCredential.CredentialType)
		{
			case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD:
				var usernamePwdAdmCredential = (AdmM365UsernamePwdTenantCredential) admCredential;
				if (string.IsNullOrEmpty(usernamePwdAdmCredential.Username))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, nameof(usernamePwdAdmCredential.Username)), nameof(admCredential));
				}

				return new M365UsernamePwdTenantCredential(usernamePwdAdmCredential.Username, usernamePwdAdmCredential.GetPassword());

			case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_APPSECRET:
				var appSecretAdmCredential = (AdmM365AppSecretTenantCredential)admCredential;
				if (string.IsNullOrWhiteSpace(appSecretAdmCredential.AppId))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, nameof(appSecretAdmCredential.AppId)), nameof(admCredential));
				}
				if (string.IsNullOrWhiteSpace(appSecretAdmCredential.TenantId))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, nameof(appSecretAdmCredential.TenantId)), nameof(admCredential));
				}

				return new M365AppSecretTenantCredential(appSecretAdmCredential.AppId.Trim(), AdsiConvert.ConvertToSecureString(appSecretAdmCredential.GetSecret()), appSecretAdmCredential.TenantId.Trim(), null);

			default:
				throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Attached only after instance is set, so the reference is non-null here.
	/// </summary>
	private static void Initializer_ServiceShuttingDown(object? sender, EventArgs eventArgs)
	{
		instance!.Dispose();
	}

	private class ReloadM365TenantTask : Daldalio.Adaxes.Utils.Task
	{
		private readonly M365TenantManager owner;

		public ReloadM365TenantTask(M365TenantManager owner)
		{
			this.owner = owner;
		}

		public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

		/// <summary>
		/// Tenants without a stored credential are skipped. Each tenant's failure is logged and
		/// doesn't stop the rest. The tenant object is bound again by its path before saving.
		/// </summary>
		public override void Execute()
		{
			var tenants = LoadTenantsFromDirectory();

			foreach (var tenant in tenants)
			{
				if (tenant.Credential is null)
				{
					continue;
				}

				try
				{
					var newTenant = owner.ReloadTenantFromCloud(tenant);

					var tenantObject = AdmObjectBinder.BindToObject(tenant.BuildPathForDirectoryObject());

					bool recreateCredentialAttributes = !newTenant.Credential.Equals(tenant.Credential);
					newTenant.SaveToAdmObject(tenantObject, recreateCredentialAttributes);
				}
				catch (Exception e)
				{
					Logger.Log(1302, tenant.Name,
						new LogMessageOptions { Exception = e });
				}
			}
		}

		public override string ToString()
		{
			return taskName;
		}

		private const string taskName = "ReloadM365TenantTask";
	}
}
