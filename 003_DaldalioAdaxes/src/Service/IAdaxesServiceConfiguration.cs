/*
 * Declares the service configuration surface: one root interface exposes two IRepo members and
 * seven settings stores. Each store builds on ISettingsStore<T>, a Get/Set pair over one DTO type,
 * and adds its own validation, status, default or update calls. The repository interfaces share
 * IRepoConfigObjects for id-keyed get, create, update, delete and restore, and
 * IRepoTreeConfigObjects adds parent-aware creation, containers, moves and criteria search.
 * IDirectoryObjectFetcher hands out results page by page and is disposable.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;

using Daldalio.Adaxes.Adsi;

using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Models.ServiceConfiguration.Licensing;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles;
using Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings;
using Daldalio.Adaxes.Models.ServiceConfiguration.DocumentSettings;
using Daldalio.Adaxes.Models.ServiceConfiguration.Updates;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Service
{
	public interface IAdaxesServiceConfiguration
	{
		IRepoSecurityRoles SecurityRoles { get; }
		IRepoManagedDomains ManagedDomains { get; }

		IEmailSettingsStore EmailSettings { get; }
		ILicensingSettingsStore Licensing { get; }
		IApprovalSettingsStore ApprovalSettings { get; }
		IUnmanagedAccountsStore UnmanagedAccounts { get; }
		IAdmcSettingsStore AdmcSettings { get; }
		IDocumentSettingsStore DocumentSettings { get; }
		ICheckForUpdatesStore CheckForUpdates { get; }
	}

	/// <summary>
	/// The shared read/write shape; derived stores add operations but keep this one Get/Set pair
	/// over their DTO type.
	/// </summary>
	public interface ISettingsStore<T>
	{
		T Get();
		void Set(T value);
	}

	/// <summary>
	/// Adds separate checks for the server host and port, the authentication DTO and the sender
	/// value, apart from Set.
	/// </summary>
	public interface IEmailSettingsStore : ISettingsStore<EmailSettingsDto>
	{
		void ValidateServer(string host, int port);
		void ValidateAuth(EmailSettingsAuthDto value);
		void ValidateFrom(string value);
	}

	public interface ILicensingSettingsStore : ISettingsStore<LicensingSettingsDto>
	{
		LicensingStatus GetStatus();
		LicensingStatusDto GetDetailedStatus();
		LicensingDetailsBaseDto GetDetails();
		/// <summary>
		/// Takes the same DTO type as Set and returns a parse result DTO.
		/// </summary>
		LicensingParseResultDto ParseLicense(LicensingSettingsDto value);
		int GetNumberOfUsersRequiringLicense();
	}

	public interface IApprovalSettingsStore : ISettingsStore<ApprovalSettingsDto>
	{
		ApprovalSettingsDto GetDefault();
	}

	public interface IUnmanagedAccountsStore : ISettingsStore<DirectoryObjectDto[]>
	{
		/// <summary>
		/// Changes the account set by lists of GUIDs to add and to remove, instead of passing the
		/// whole array as Set does.
		/// </summary>
		void Update(Guid[] guidsToAdd, Guid[] guidsToRemove);
		int GetCount();
	}

	public interface IAdmcSettingsStore : ISettingsStore<AdmcSettingsDto>
	{
		/// <summary>
		/// A nullable AdmcSettingsTypes value narrows the request; the flags combine, so
		/// Global|Search is 0x000A.
		/// </summary>
		AdmcSettingsDto Get(AdmcSettingsTypes? types);
		AdmcSettingsDto GetDefault(AdmcSettingsTypes? types);
	}

	public interface IDocumentSettingsStore : ISettingsStore<DocumentSettingsDto>
	{
		DocumentSettingsDto GetDefault();
	}

	public interface ICheckForUpdatesStore : ISettingsStore<AdaxesUpdateSettingsDto>
	{
		bool HasUpdates();
		CheckForUpdatesResultDto CheckForUpdates();
		void UpgradeToVersion(string version);
	}

	/// <summary>
	/// Results arrive one page per GetNextPage call; it is IDisposable, so callers dispose it when
	/// done paging.
	/// </summary>
	public interface IDirectoryObjectFetcher : IDisposable
	{
		DirectoryObjectDto[] GetNextPage();
	}

	public interface IRepoManagedDomains : IRepoConfigObjects<ManagedDomainDto, ManagedDomainConfigDto>
	{
		/// <summary>
		/// Asynchronous, unlike the Verify methods, which return their error DTO directly.
		/// </summary>
		Task<ManagedDomainInitialInfoDto> GetOnPremiseDomainInitialInfo(string name);

		VerifyCredentialErrorDto VerifyOnPremiseDomainCredential(string id, UserCredentialDto credential);

		/// <summary>
		/// The Entra variant takes an app credential and a national cloud instead of a domain name.
		/// </summary>
		Task<ManagedDomainInitialInfoDto> GetEntraDomainInitialInfo(EntraAppCredentialDto credential, EntraNationalCloud nationalCloud);

		VerifyCredentialErrorDto VerifyEntraDomainCredential(string id, EntraAppCredentialDto credential, EntraNationalCloud nationalCloud);
	}

	/// <summary>
	/// TObj is covariant and limited to DirectoryObjectDto; TConfig cannot be covariant because
	/// Create and Update take it as input.
	/// </summary>
	public interface IRepoConfigObjects<out TObj, TConfig> where TObj : DirectoryObjectDto
	{
		TObj Get(string id);
		TObj[] GetAll();
		TConfig GetConfig(string id);
		SuccessResultDto Create(TConfig config);
		SuccessResultDto Update(string id, TConfig config);
		SuccessResultDto Delete(string id);
		SuccessResultDto Restore(string id);
	}

	public interface IRepoTreeConfigObjects<out TObj, TConfig> : IRepoConfigObjects<TObj, TConfig> where TObj : DirectoryObjectDto
	{
		/// <summary>
		/// Overloads the base Create with a parent id, so the new object is placed under that
		/// parent.
		/// </summary>
		SuccessResultDto Create(TConfig obj, string parentId);
		SuccessResultDto CreateContainer(ConfigContainerPropertiesDto props, string parentId);
		SuccessResultDto UpdateContainer(string id, ConfigContainerPropertiesDto props);
		SuccessResultDto Move(string id, string newParentId);
		SuccessResultDto Restore(string id, string newParentId);
		/// <summary>
		/// When omitted, parentId is null and oneLevel is false.
		/// </summary>
		IRepoSearchResult Find(Criteria criteria, string parentId = null, bool oneLevel = false);
	}
}
