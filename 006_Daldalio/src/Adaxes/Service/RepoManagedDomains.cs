/*
 * Reads, creates, updates, deletes and restores managed-domain objects kept under the
 * "ManagedDomains" backend container, and checks on-premises or Entra credentials for them. A
 * domain is resolved by BindToDomain, either by GUID search or by its dc child name. The nested
 * DtoBuilder then merges the stored object with the runtime ManagedDomain the service holds under
 * the same name. Writes run inside ExecuteOperation: ApplyModifications sets attributes, then
 * registers or unregisters credentials through the ApplyCredentials overloads. The target DN of
 * each operation is derived from the domain name by GetDomainActualDN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Service;

internal partial class RepoManagedDomains : RepoConfigObjects<ManagedDomainDto, ManagedDomainConfigDto>, IRepoManagedDomains
{
	/// <summary>
	/// Source of service instance DNS host names; only IsServiceInConfigSet reads it.
	/// </summary>
	private readonly IAdamInfrastructureQueries backendQueries;

	public RepoManagedDomains(ClientContext clientContext, IAdamInfrastructureQueries? backendQueries = null)
		: base(clientContext)
	{
		// A null argument falls back to the shared AdamInfrastructureQueries.Instance.
		this.backendQueries = backendQueries ?? AdamInfrastructureQueries.Instance;
	}

	public async Task<ManagedDomainInitialInfoDto> GetOnPremiseDomainInitialInfo(string name)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
		// The cast to the second container interface is needed because
		// GetOnPremiseInitialDomainName is declared there, not on IAdmManagedDomainContainer.
		IAdmManagedDomainContainer2 adamContainer = (IAdmManagedDomainContainer2)(object)BindToContainer();
		try
		{
			return new ManagedDomainInitialInfoDto
			{
				DomainName = adamContainer.GetOnPremiseInitialDomainName(name)
			};
		}
		catch (Exception)
		{
			// Every failure waits on BruteForceProtector before it reaches the caller.
			await BruteForceProtector.Instance.Delay(false);
			// Rethrows the original exception with its stack trace intact once the delay has
			// finished.
			throw;
		}
	}

	public VerifyCredentialErrorDto VerifyOnPremiseDomainCredential(string id, UserCredentialDto credential)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
		ExceptionHelper.ThrowIfNull(credential, "credential");
		// If id resolves, the check runs against the stored domain. Otherwise it runs against an
		// unsaved object from CreateUnboundDomain, with id used as its dc name, so a domain can be
		// checked before it is created.
		return ((IManagedDomain)(BindToDomain(id, suppressException: true) ?? CreateUnboundDomain(id))).VerifyOnPremiseCredential(credential.Username, credential.Password).ToErrorDto();
	}

	public async Task<ManagedDomainInitialInfoDto> GetEntraDomainInitialInfo(EntraAppCredentialDto credential, EntraNationalCloud nationalCloud)
	{
		ExceptionHelper.ThrowIfNull(credential, "credential");
		IAdmManagedDomainContainer adamContainer = BindToContainer();
		try
		{
			return new ManagedDomainInitialInfoDto
			{
				DomainName = adamContainer.GetAzureInitialDomainName(credential.TenantId, credential.ApplicationId, credential.Secret, (AzureNationalCloud)nationalCloud)
			};
		}
		catch (Exception)
		{
			await BruteForceProtector.Instance.Delay(false);
			throw;
		}
	}

	public VerifyCredentialErrorDto VerifyEntraDomainCredential(string id, EntraAppCredentialDto credential, EntraNationalCloud nationalCloud)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
		ExceptionHelper.ThrowIfNull(credential, "credential");
		return ((IManagedDomain)(BindToDomain(id, suppressException: true) ?? CreateUnboundDomain(id))).VerifyEntraCredential(credential.TenantId, credential.ApplicationId, credential.Secret, (AzureNationalCloud)nationalCloud).ToErrorDto();
	}

	public override ManagedDomainDto? Get(string id)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
		// A missing domain yields null here rather than DirectoryObjectNotFoundException.
		IAdmManagedDomain? admDomain = BindToDomain(id, suppressException: true);
		if (admDomain == null)
		{
			return null;
		}
		DtoBuilder builder = new DtoBuilder(admDomain);
		return builder.BuildObject();
	}

	public override ManagedDomainDto[] GetAll()
	{
		List<ManagedDomainDto> domainDtoList = new List<ManagedDomainDto>();
		// Enumerates the container's children; any child that is not an IAdmManagedDomain is
		// skipped.
		foreach (object admObj in (IADsContainer)(object)BindToContainer())
		{
			if (admObj is IAdmManagedDomain admDomain)
			{
				DtoBuilder builder = new DtoBuilder(admDomain);
				domainDtoList.Add(builder.BuildObject());
			}
		}
		return domainDtoList.ToArray();
	}

	public override ManagedDomainConfigDto? GetConfig(string id)
	{
		// Unlike Get, id is passed to BindToDomain without the null-or-empty check.
		IAdmManagedDomain? admDomain = BindToDomain(id, suppressException: true);
		if (admDomain == null)
		{
			return null;
		}
		DtoBuilder builder = new DtoBuilder(admDomain);
		return builder.BuildConfig();
	}

	public override SuccessResultDto Create(ManagedDomainConfigDto config)
	{
		ExceptionHelper.ThrowIfNull(config, "config");
		try
		{
			// The object exists only in memory until ApplyModifications calls SetInfo or Register
			// inside ExecuteOperation.
			IAdmManagedDomain admDomain = CreateUnboundDomain(config.Name);
			IAdmObject admDomainAsObj = (IAdmObject)(object)admDomain;
			return ExecuteOperation(delegate
			{
				ApplyModifications(admDomain, config, forCreation: true);
			}, admDomainAsObj, () => GetDomainActualDN(admDomainAsObj));
		}
		catch (COMException e) when (e.ErrorCode == ComHresult.FromWin32(5010))
		{
			// The COM error matched above is reported to callers as an existing-object conflict.
			throw new DirectoryObjectAlreadyExistsException();
		}
	}

	public override SuccessResultDto Update(string id, ManagedDomainConfigDto config)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
		ExceptionHelper.ThrowIfNull(config, "config");
		// suppressException is false, so an unknown id throws DirectoryObjectNotFoundException
		// before any change is attempted.
		IAdmManagedDomain admDomain = BindToDomain(id, suppressException: false);
		IAdmObject admDomainAsObj = (IAdmObject)(object)admDomain;
		return ExecuteOperation(delegate
		{
			ApplyModifications(admDomain, config, forCreation: false);
		}, admDomainAsObj, () => GetDomainActualDN(admDomainAsObj));
	}

	public override SuccessResultDto Delete(string id)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
		// Deleting a domain that cannot be found is reported as NoChanges instead of an error.
		IAdmObject admObj = (IAdmObject)(object)BindToDomain(id, suppressException: true);
		if (admObj == null)
		{
			return new SuccessResultDto
			{
				NoChanges = true
			};
		}
		// The subtree flag removes the domain together with any child objects.
		return ExecuteOperation(delegate
		{
			((IADsDeleteOps)admObj).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
		}, admObj, () => GetDomainActualDN(admObj));
	}

	public override SuccessResultDto Restore(string id)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
		// id must be a GUID; new Guid throws for any other format.
		Guid domainGuid = new Guid(id);
		AdsPath domainPath = new AdsPath(domainGuid);
		IAdmContainer container = (IAdmContainer)(object)BindToContainer();
		IAdmObject? domain = null;
		return ExecuteOperation(delegate
		{
			// The restored object is captured for the DN callback. If RestoreHere never assigns
			// it, the callback returns null. The container is passed as the operation target
			// because the domain does not exist before the restore.
			domain = (IAdmObject)(object)container.RestoreHere(((object)domainPath).ToString(), null, true);
		}, (IAdmObject)(object)container, () => (domain != null) ? GetDomainActualDN(domain) : null);
	}

	private IAdmManagedDomainContainer BindToContainer()
	{
		return (IAdmManagedDomainContainer)(object)BindToObject("ManagedDomains");
	}

	private IAdmManagedDomain? BindToDomain(string idOrName, bool suppressException)
	{
		// GUID lookups search below this container path, and name lookups build a child path from
		// it.
		AdsPath domainContainerPath = BackendInfo.GetContainerPath("ManagedDomains");
		// Any string that parses as a GUID is treated as an object id, never as a domain name.
		if (Guid.TryParse(idOrName, out var id))
		{
			// Subtree search for an adm-ManagedDomain with that objectGuid, loading only
			// objectClass and objectGuid; the first hit is bound.
			AdmSearchResult? admSearchResult = ((IEnumerable<AdmSearchResult>)DirectorySearcherBuilder.Default(this.ClientContext, true, domainContainerPath).Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE).Criteria(Criteria.Create(new[] { id }, "adm-ManagedDomain")).PropertiesToLoad("objectClass", "objectGuid")
				.Build()).ToArray().FirstOrDefault();
			if (admSearchResult == null)
			{
				if (suppressException)
				{
					return null;
				}
				throw new DirectoryObjectNotFoundException();
			}
			return (IAdmManagedDomain)(object)AdmObjectBinder.BindToObject(admSearchResult, this.ClientContext, true);
		}
		// A name such as corp.example becomes a child RDN with attribute dc and value corp.example
		// directly under the container.
		AdsPath domainPath = domainContainerPath.CreateChildPath(((object)new Rdn("dc", idOrName)).ToString());
		try
		{
			return (IAdmManagedDomain)(object)BindToObject(domainPath);
		}
		catch (COMException e) when (e.HResult == ComHresult.FromWin32(8240))
		{
			if (suppressException)
			{
				return null;
			}
			throw new DirectoryObjectNotFoundException();
		}
	}

	private IAdmManagedDomain CreateUnboundDomain(string name)
	{
		IAdmManagedDomainContainer adamContainer = BindToContainer();
		Rdn rdn = new Rdn("dc", name);
		// IADsContainer.Create returns a new object that is not stored until SetInfo is called on
		// it.
		return (IAdmManagedDomain)(object)((IADsContainer)(object)adamContainer).Create("adm-ManagedDomain", ((object)rdn).ToString());
	}

	private static string GetDomainActualDN(IAdmObject domain)
	{
		// The DN comes from the domain's name via CreateDefaultNamingContext, not from the
		// object's own DN inside the configuration container.
		return Transform.CreateDefaultNamingContext(AdmManagedDomainHelper.GetDomainName(domain));
	}

	private void ApplyModifications(IAdmManagedDomain admObj, ManagedDomainConfigDto config, bool forCreation)
	{
		// DisplayName is assigned for every config type before the branch on its kind.
		admObj.DisplayName = config.DisplayName;
		if (config is OnPremiseDomainConfigDto onPremConfig)
		{
			admObj.SslUsage = (ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM)onPremConfig.SslUsage;
			if (forCreation)
			{
				admObj.DomainType = DirectoryType.OnPremise;
				// On creation, SetInfo runs only when no credential was registered; when
				// ApplyCredentials returns true, Register is the last call on the new object.
				if (onPremConfig.ServiceAccount == null || !ApplyCredentials(admObj, onPremConfig.ServiceAccount))
				{
					((IADs)admObj).SetInfo();
				}
			}
			else
			{
				((IADs)admObj).SetInfo();
				// On update, attributes are saved first. A null service account then unregisters
				// the domain, and a present one registers it.
				if (onPremConfig.ServiceAccount == null)
				{
					admObj.Unregister();
				}
				else
				{
					ApplyCredentials(admObj, onPremConfig.ServiceAccount);
				}
			}
		}
		else if (config is EntraDomainConfigDto azureConfig)
		{
			IAdmAzureManagedDomain azureAdmDomain = (IAdmAzureManagedDomain)(object)admObj;
			if (azureConfig.Cache != null)
			{
				azureAdmDomain.SyncDataIntervalSec = azureConfig.Cache.CheckInterval;
				// The cache owner is changed only when the requested host is one of the known
				// service instances (case-insensitive). Otherwise the stored owner is kept, while
				// interval and auto-reassign are still applied.
				if (IsServiceInConfigSet(azureConfig.Cache.MaintainedBy.ServiceHost))
				{
					azureAdmDomain.SyncOwnerServiceDnsHostName = azureConfig.Cache.MaintainedBy.ServiceHost;
				}
				azureAdmDomain.SyncOwnerServicePermanent = !azureConfig.Cache.MaintainedBy.AutoReassign;
			}
			if (azureConfig.Locations != null)
			{
				// Default locations can only be set on an existing domain; sending them with a new
				// domain throws UnwillingToPerformException.
				if (forCreation)
				{
					throw new UnwillingToPerformException();
				}
				// A null location is written as "<root>".
				azureAdmDomain.SetDefaultLocation("groups", azureConfig.Locations.Groups ?? "<root>");
				azureAdmDomain.SetDefaultLocation("resources", azureConfig.Locations.Resources ?? "<root>");
				azureAdmDomain.SetDefaultLocation("users", azureConfig.Locations.Users ?? "<root>");
			}
			if (azureConfig.SyncedObjects != null)
			{
				// The management type is cast by numeric value to the ADM enum.
				azureAdmDomain.SyncedObjectManagementOptions = new AdmDomainSyncedObjectManagementOptions((ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM)azureConfig.SyncedObjects.ManagementType, azureConfig.SyncedObjects.ManageFromSpecificDomains);
			}
			if (forCreation)
			{
				((IAdmManagedDomain)azureAdmDomain).DomainType = DirectoryType.AzureAD;
				if (azureConfig.AppCredentials == null || !ApplyCredentials(azureAdmDomain, azureConfig.AppCredentials, azureConfig.Cloud))
				{
					((IADs)azureAdmDomain).SetInfo();
					return;
				}
			}
			else
			{
				((IADs)azureAdmDomain).SetInfo();
				if (azureConfig.AppCredentials == null)
				{
					((IAdmManagedDomain)azureAdmDomain).Unregister();
				}
				else
				{
					ApplyCredentials(azureAdmDomain, azureConfig.AppCredentials, azureConfig.Cloud);
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when Register was called. Empty username: register empty credentials
	/// unless the running domain's credential already has no NetworkCredential. Password present:
	/// register it. Only a stored credential id: register that stored credential unless it is
	/// already the current one. Otherwise nothing happens.
	/// </summary>
	private bool ApplyCredentials(IAdmManagedDomain admObj, UserCredentialDto serviceAccount)
	{
		// For a domain that is not yet running, prevDomain and so prevCred stay null, and every
		// branch that compares against them proceeds to Register.
		ManagedDomainServices.TryGetManagedDomain(AdmManagedDomainHelper.GetDomainName((IAdmObject)(object)admObj), out var prevDomain);
		OnPremiseDomainCredential? prevCred = (OnPremiseDomainCredential?)(object?)prevDomain?.GetCredential(false);
		if (string.IsNullOrEmpty(serviceAccount.Username))
		{
			if (prevCred != null && prevCred.NetworkCredential == null)
			{
				return false;
			}
			admObj.Register(string.Empty, string.Empty);
			return true;
		}
		if (serviceAccount.Password != null)
		{
			admObj.Register(serviceAccount.Username, serviceAccount.Password);
			return true;
		}
		if (serviceAccount.Id.HasValue)
		{
			if (prevCred != null && serviceAccount.Id.Value.Equals(prevCred.Id))
			{
				return false;
			}
			OnPremiseDomainCredential newCred = (OnPremiseDomainCredential)(object)DomainCredentialManager.Instance.GetDomainCredential(serviceAccount.Id.Value, DirectoryType.OnPremise);
			if (newCred == null)
			{
				// A stored credential id that no longer resolves is reported with
				// ErrorCredentialExpired.
				throw new UnwillingToPerformException(Strings.ErrorCredentialExpired);
			}
			// The user name is taken from the stored NetworkCredential, and its password is
			// registered with it.
			string username = NetworkCredentialHelper.ExtractUserName(newCred.NetworkCredential);
			admObj.Register(username, newCred.NetworkCredential.Password);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A supplied secret takes priority over a stored credential id. The cloud always comes from
	/// the config argument, even when the tenant and application come from the stored credential.
	/// </summary>
	private bool ApplyCredentials(IAdmAzureManagedDomain admObj, EntraAppCredentialDto appCredential, EntraNationalCloud cloud)
	{
		if (appCredential.Secret != null)
		{
			admObj.Register(appCredential.TenantId, appCredential.ApplicationId, appCredential.Secret, (AzureNationalCloud)cloud);
			return true;
		}
		if (appCredential.Id.HasValue)
		{
			// Nothing is registered when the running domain already uses the credential with this
			// id.
			if (ManagedDomainServices.TryGetManagedDomain(AdmManagedDomainHelper.GetDomainName((IAdmObject)(object)admObj), out var prevDomain) && prevDomain.GetCredential(false)?.Id == appCredential.Id)
			{
				return false;
			}
			AzureAppDomainCredential credential = (AzureAppDomainCredential)(object)DomainCredentialManager.Instance.GetDomainCredential(appCredential.Id.Value, DirectoryType.AzureAD);
			if (credential == null)
			{
				throw new UnwillingToPerformException(Strings.ErrorCredentialExpired);
			}
			admObj.Register(credential.TenantId, credential.ApplicationId, credential.Secret, (AzureNationalCloud)cloud);
			return true;
		}
		return false;
	}

	private bool IsServiceInConfigSet(string serviceHost)
	{
		// Host names are compared with OrdinalIgnoreCase, so letter case in the requested host
		// does not matter.
		return backendQueries.GetInstancesDnsHostNames().Contains<string>(serviceHost, (IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);
	}

	private partial class DtoBuilder
	{
		/// <summary>
		/// The directory objectGuid, returned as the DTO id.
		/// </summary>
		private readonly Guid id;

		/// <summary>
		/// Value of the leaf RDN of the object's DN, used as the domain name.
		/// </summary>
		private readonly string domainName;

		/// <summary>
		/// Runtime domain from ManagedDomainServices; null when the service has no domain by that
		/// name.
		/// </summary>
		private readonly ManagedDomain? managedDomain;

		private readonly IAdmManagedDomain admDomain;

		public DtoBuilder(IAdmManagedDomain admDomain)
		{
			this.admDomain = admDomain;
			IAdmObject admObj = (IAdmObject)(object)admDomain;
			id = admObj.ObjectInfo.ObjectGuid;
			DN dn = admObj.ObjectInfo.DN;
			domainName = dn.Leaf.Value;
			// Failure is not an error here; managedDomain stays null and the runtime-derived parts
			// of the DTOs are left empty.
			ManagedDomainServices.TryGetManagedDomain(domainName, out managedDomain);
		}

		public ManagedDomainDto BuildObject()
		{
			string defaultNamingContext = Transform.CreateDefaultNamingContext(domainName);
			return new ManagedDomainDto(id, defaultNamingContext)
			{
				DisplayName = admDomain.DisplayName ?? domainName,
				DomainName = domainName,
				DirectoryType = admDomain.DomainType,
				Config = BuildConfig(),
				Info = BuildInfo()
			};
		}

		public ManagedDomainConfigDto BuildConfig()
		{
			if (admDomain.DomainType == DirectoryType.AzureAD)
			{
				IAdmAzureManagedDomain azureAdmDomain = (IAdmAzureManagedDomain)(object)admDomain;
				EntraDomainConfigDto azureConfig = new EntraDomainConfigDto
				{
					Id = id,
					Name = domainName,
					DisplayName = admDomain.DisplayName,
					Cache = new EntraDomainCacheSettingsDto
					{
						CheckInterval = azureAdmDomain.SyncDataIntervalSec,
						MaintainedBy = new EntraDomainCacheOwnerSettingsDto
						{
							AutoReassign = !azureAdmDomain.SyncOwnerServicePermanent,
							ServiceHost = azureAdmDomain.SyncOwnerServiceDnsHostName
						}
					},
					Cloud = (EntraNationalCloud)azureAdmDomain.NationalCloud,
					SyncedObjects = GetSyncedObjectsSettings(azureAdmDomain.SyncedObjectManagementOptions),
					Locations = GetDomainDefaultLocations(azureAdmDomain)
				};
				// Credentials are reported only for a runtime domain past initialization.
				if (managedDomain != null && !managedDomain.Status.IsWaitingForInit)
				{
					AzureAppDomainCredential appCredential = (AzureAppDomainCredential)(object)managedDomain.GetCredential(false);
					if (appCredential != null)
					{
						// Only application id, tenant id and stored credential id are returned;
						// the secret is not copied into the DTO.
						azureConfig.AppCredentials = new EntraAppCredentialDto
						{
							ApplicationId = appCredential.ApplicationId,
							TenantId = appCredential.TenantId,
							Id = appCredential.Id
						};
					}
				}
				return azureConfig;
			}
			OnPremiseDomainConfigDto onPremConfig = new OnPremiseDomainConfigDto
			{
				Id = id,
				Name = domainName,
				DisplayName = admDomain.DisplayName,
				SslUsage = (OnPremiseDomainSslUsage)admDomain.SslUsage
			};
			if (managedDomain != null && !managedDomain.Status.IsWaitingForInit)
			{
				DomainCredentialBase credential = managedDomain.GetCredential(false);
				if (credential != null)
				{
					// Only the logon name and stored credential id are returned; no password is
					// copied.
					onPremConfig.ServiceAccount = new UserCredentialDto
					{
						Username = credential.LogonName,
						Id = credential.Id
					};
				}
			}
			return onPremConfig;
		}

		/// <summary>
		/// The runtime state of the domain: its status with the reason, and what the service
		/// learned of it when it connected (levels and forest of an on-premises domain, tenant and
		/// cache times of an Entra domain). A domain the service has not loaded has only its status.
		/// </summary>
		public ManagedDomainInfoDto BuildInfo()
		{
			ManagedDomainInfoDto info;
			if (admDomain.DomainType == DirectoryType.AzureAD)
			{
				IAdmAzureManagedDomain azureAdmDomain = (IAdmAzureManagedDomain)(object)admDomain;
				info = new EntraDomainInfoDto
				{
					TenantId = azureAdmDomain.TenantId,
					TenantName = (managedDomain as AzureADManagedDomain)?.TenantName,
					Cache = new EntraDomainCacheStatusDto
					{
						LastCheckUtc = ToUtcTime(azureAdmDomain.LastSyncTime),
						LastUpdateUtc = ToUtcTime(azureAdmDomain.LastSyncUpdateTime)
					}
				};
			}
			else
			{
				OnPremiseDomainInfoDto onPremInfo = new OnPremiseDomainInfoDto();
				// NetBIOS name, forest and levels are filled only while the runtime domain reports
				// IsOperating.
				if (managedDomain is OnPremiseManagedDomain onPremDomain && onPremDomain.Status.IsOperating)
				{
					onPremInfo.NetbiosName = onPremDomain.NetbiosName;
					onPremInfo.ForestName = onPremDomain.ForestName;
					onPremInfo.DomainLevel = (DomainFunctionalLevel)onPremDomain.InfrastructureInfo.FunctionalLevel;
					// The forest level is added only when the forest is also known to the service
					// as an on-premises forest.
					if (ManagedDomainServices.TryGetManagedForest(onPremDomain.ForestName, out ManagedForest managedForest)
						&& managedForest is OnPremiseManagedForest onPremForest)
					{
						onPremInfo.ForestLevel = (ForestFunctionalLevel)onPremForest.InfrastructureInfo.FunctionalLevel;
					}
				}
				info = onPremInfo;
			}

			// Status and reason are set for both domain kinds; the reason is null when the service
			// has no runtime domain.
			info.Status = GetDomainStatus();
			info.StatusReason = managedDomain?.Status.Reason;
			return info;
		}

		/// <summary>
		/// Null for a time that was never set.
		/// </summary>
		private static DateTime? ToUtcTime(IADsLargeInteger value)
		{
			if (value == null || AdsLargeInteger.IsUnspecified(value) || AdsLargeInteger.IsNever(value))
			{
				return null;
			}

			// The value is read as a Windows file time, 100-nanosecond intervals since 1601 UTC.
			return DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(value));
		}

		private EntraDomainLocations GetDomainDefaultLocations(IAdmAzureManagedDomain azureAdmDomain)
		{
			// Values are returned as stored; a "<root>" written by ApplyModifications is not
			// mapped back to null.
			return new EntraDomainLocations
			{
				Groups = azureAdmDomain.GetDefaultLocation("groups"),
				Resources = azureAdmDomain.GetDefaultLocation("resources"),
				Users = azureAdmDomain.GetDefaultLocation("users")
			};
		}

		private static EntraDomainSyncedObjectsSettingsDto GetSyncedObjectsSettings(IAdmDomainSyncedObjectManagementOptions admOptions)
		{
			return new EntraDomainSyncedObjectsSettingsDto
			{
				ManagementType = (EntraDomainSyncManagementType)admOptions.ManagementType,
				ManageFromSpecificDomains = admOptions.ManagedDomains
			};
		}

		private Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus GetDomainStatus()
		{
			if (managedDomain == null)
			{
				// A domain stored in configuration but not loaded by the service reports
				// Unavailable.
				return Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Unavailable;
			}
			return managedDomain.Status.ToStatusEnum();
		}
	}
}
