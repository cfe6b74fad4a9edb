/*
 * Maps the "adm-SelfServiceClientSettings" directory object, which holds settings for the
 * self-service client. Most properties read and write one directory attribute each through Get and
 * Put. Compound settings and Entra ID domain policies are delegated to
 * AdmSelfServiceClientSettingsHelper. Sync results live in a separate child object that is bound
 * on every query. Each saved modification triggers a sync settings check and a refresh of service
 * connection points. A write-only attribute handler lets a client start an Entra ID sync for one
 * managed domain or all of them.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Management
{
/// <summary>
/// Implements the successive settings interface versions plus Entra ID integration on one container
/// object.
/// </summary>
[DirectoryObjectType("adm-SelfServiceClientSettings")]
public class AdmSelfServiceClientSettings : AdmContainer, IAdmSelfServiceClientSettings, IAdmSelfServiceClientSettings2, IAdmSelfServiceClientSettings3, IAdmSelfServiceClientSettings4, IAdmSelfServiceClientSettings5, IAdmSelfServiceClientSettings6, IAdmSelfServiceClientEntraIdIntegration
{
	#region Constructors
	public AdmSelfServiceClientSettings()
		: base() { }
	public AdmSelfServiceClientSettings(AdmObjectInfo objectInfo, AdmSearchResult entry)
		: base(objectInfo, entry) { }
	#endregion
	#region Instance properties (IAdmSelfServiceClientSettings_Management_Level)
	public bool Enabled { get { return (bool)this.Get("adm-WinlogonResetPasswordEnabled"); } set { this.Put("adm-WinlogonResetPasswordEnabled", value); } }
	public string Text { get { return (string)this.Get("adm-WinlogonResetPasswordText"); } set { this.Put("adm-WinlogonResetPasswordText", value); } }
	public string LinkText { get { return (string)this.Get("adm-WinlogonResetPasswordLinkText"); } set { this.Put("adm-WinlogonResetPasswordLinkText", value); } }
	public string WebInterfaceUrl { get { return (string)this.Get("adm-WinlogonResetPasswordWebUiUrl"); } set { this.Put("adm-WinlogonResetPasswordWebUiUrl", value); } }
	public Int32 SettingsPriority { get { return (Int32)this.Get("adm-WinlogonResetPasswordSettingsPriority"); } set { this.Put("adm-WinlogonResetPasswordSettingsPriority", value); } }
	#endregion
	#region Instance properties (IAdmSelfServiceClientSettings2_Management_Level)
	public bool NotificationEnabled { get { return (bool)this.Get("adm-EnrollSysNotificationEnabled"); } set { this.Put("adm-EnrollSysNotificationEnabled", value); } }
	public int NotificationIntervalMins { get { return (int)this.Get("adm-EnrollSysNotificationIntervalMins"); } set { this.Put("adm-EnrollSysNotificationIntervalMins", value); } }
	public string NotificationTitle { get { return (string)this.Get("adm-EnrollSysNotificationTitle"); } set { this.Put("adm-EnrollSysNotificationTitle", value); } }
	public string NotificationText { get { return (string)this.Get("adm-EnrollSysNotificationText"); } set { this.Put("adm-EnrollSysNotificationText", value); } }
	public string EnrollWebInterfaceUrl { get { return (string)this.Get("adm-EnrollSysNotificationUrl"); } set { this.Put("adm-EnrollSysNotificationUrl", value); } }
	public string EnrollConnectionProxy { get { return (string)this.Get("adm-EnrollSysNotificationProxy"); } set { this.Put("adm-EnrollSysNotificationProxy", value); } }
	public string NotificationMenuEnroll { get { return (string)this.Get("adm-EnrollSysNotificationMenuEnroll"); } set { this.Put("adm-EnrollSysNotificationMenuEnroll", value); } }
	public string NotificationMenuExit { get { return (string)this.Get("adm-EnrollSysNotificationMenuExit"); } set { this.Put("adm-EnrollSysNotificationMenuExit", value); } }
	#endregion
	#region Instance methods (IAdmSelfServiceClientSettings2_Management_Level)
	/// <summary>
	/// Empty body that satisfies the interface member; it does no work.
	/// </summary>
	public void PingIAdmSelfServiceClientSettings2() { }
	#endregion
	#region Instance Properties (IAdmSelfServiceClientSettings3_Management_Level)
	public bool UpdateCredentialsCacheEnabled { get { return (bool)this.Get("adm-UpdateCredentialsCacheEnabled"); } set { this.Put("adm-UpdateCredentialsCacheEnabled", value); } }
	public bool OfflinePasswordResetEnabled { get { return (bool)this.Get("adm-OfflinePasswordResetEnabled"); } set { this.Put("adm-OfflinePasswordResetEnabled", value); } }
	public IAdmOfflinePasswordResetSettings OfflinePasswordResetSettings
	{
		get
		{
			return AdmSelfServiceClientSettingsHelper.GetOfflineSelfPasswordResetSettings(this);
		}
		set
		{
			// A null value is rejected here before the helper is called.
			if (value == null)
				throw new ArgumentNullException("value");
			AdmSelfServiceClientSettingsHelper.SetOfflineSelfPasswordResetSettings(this, value);
		}
	}
	public IAdmCredentialsCacheDisabledNotifications CredentialsCacheDisabledNotifications
	{
		get
		{
			return AdmSelfServiceClientSettingsHelper.GetCredentialsCacheDisabledNotifications(this);
		}
		set
		{
			if (value == null)
				throw new ArgumentNullException("value");
			AdmSelfServiceClientSettingsHelper.SetCredentialsCacheDisabledNotifications(this, value);
		}
	}
	public bool UpdateCredentialsCacheErrorEnabled { get { return (bool)this.Get("adm-UpdateCredentialsCacheErrorEnabled"); } set { this.Put("adm-UpdateCredentialsCacheErrorEnabled", value); } }
	/// <summary>
	/// An empty string is stored as null, so clearing the text removes the attribute value instead
	/// of saving "".
	/// </summary>
	public string UpdateCredentialsCacheError { get { return (string)this.Get("adm-UpdateCredentialsCacheError"); } set { this.Put("adm-UpdateCredentialsCacheError", String.IsNullOrEmpty(value) ? null : value); } }
	public string OfflinePasswordResetInvalidResponseKeyError { get { return (string)this.Get("adm-OfflinePasswordResetInvalidResponseKeyError"); } set { this.Put("adm-OfflinePasswordResetInvalidResponseKeyError", String.IsNullOrEmpty(value) ? null : value); } }
	#endregion
	#region Instance methods (IAdmSelfServiceClientSettings3_Management_Level)
	public void PingIAdmSelfServiceClientSettings3() { }
	#endregion
	#region Instance Properties (IAdmSelfServiceClientSettings4_Management_Level)
	/// <summary>
	/// The enum is stored as its integer value and cast back to the enum on read.
	/// </summary>
	public ADM_LOGINSCREENPOSITION_ENUM PositionOnLoginScreen { get { return (ADM_LOGINSCREENPOSITION_ENUM)this.Get("adm-PositionOnLoginScreen"); } set { this.Put("adm-PositionOnLoginScreen", (int)value); } }
	#endregion
	#region Instance methods (IAdmSelfServiceClientSettings4_Management_Level)
	public void PingIAdmSelfServiceClientSettings4() { }
	#endregion
	#region Instance Properties (IAdmSelfServiceClientSettings5_Management_Level)
	public bool FileVaultSyncPromptEnabled { get { return (bool)this.Get("adm-FileVaultSyncPromptEnabled"); } set { this.Put("adm-FileVaultSyncPromptEnabled", value); } }
	#endregion
	#region Instance methods (IAdmSelfServiceClientSettings5_Management_Level)
	public IAdmFileVaultSyncPromptSettings GetFileVaultSyncPromptSettings()
	{
		return AdmSelfServiceClientSettingsHelper.GetFileVaultSyncPromptSettings(this);
	}
	public void SetFileVaultSyncPromptSettings(IAdmFileVaultSyncPromptSettings settingsArg)
	{
		AdmSelfServiceClientSettingsHelper.SetFileVaultSyncPromptSettings(this, settingsArg);
	}
	#endregion
	#region Instance Properties (IAdmSelfServiceClientSettings6_Management_Level)
	public string WrappingCredentialProviderId { get { return (string)this.Get("adm-WrappingCredProviderId"); } set { this.Put("adm-WrappingCredProviderId", value); } }
	public string WrappingCredentialProviderDisplayName { get { return (string)this.Get("adm-WrappingCredProviderDisplayName"); } set { this.Put("adm-WrappingCredProviderDisplayName", value); } }
	/// <summary>
	/// Reads through a nullable bool, so a missing attribute yields false instead of failing on a
	/// cast as the plain (bool) getters might.
	/// </summary>
	public bool WrappingCredentialProviderEnabled { get { return ((bool?)this.GetPropertyValue("adm-WrappingCredProviderEnabled")).GetValueOrDefault(); } set { this.Put("adm-WrappingCredProviderEnabled", (bool)value); } }
	#endregion
	#region Instance properties (IAdmSelfServiceClientEntraIdIntegration)
	/// <summary>
	/// Falls back to false when the attribute is absent.
	/// </summary>
	public bool EntraIdEnabled { get { return AdsiHelper.GetAttributeValue<bool>((IAdmObject)this, "adm-EntraIdIntegrationEnabled", false, false); } set { this.Put("adm-EntraIdIntegrationEnabled", value); } }
	public IAdmEntraIdIntegrationDomainSettings[] EntraIdDomains
	{
		get { return AdmSelfServiceClientSettingsHelper.GetEntraDomainsIntegrationSettings(this); }
		set { AdmSelfServiceClientSettingsHelper.SetEntraDomainsIntegrationSettings(this, value); }
	}

	/// <summary>
	/// Only the sync type and domain name reach the helper; no state of this instance is used for
	/// the lookup.
	/// </summary>
	public IAdmEntraIdDomainPolicy[] GetWinDevicePolicies(string domainName)
	{
		return AdmSelfServiceClientSettingsHelper.GetPolicies(ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN, domainName);
	}
	public IAdmEntraIdDomainPolicy GetWinDevicePolicy(string domainName, string policyId)
	{
		return AdmSelfServiceClientSettingsHelper.GetPolicy(policyId, ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN, domainName);
	}

	public IAdmEntraIdDomainPolicy[] GetMacOsDevicePolicies(string domainName)
	{
		return AdmSelfServiceClientSettingsHelper.GetPolicies(ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC, domainName);
	}
	public IAdmEntraIdDomainPolicy GetMacOsDevicePolicy(string domainName, string policyId)
	{
		return AdmSelfServiceClientSettingsHelper.GetPolicy(policyId, ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC, domainName);
	}

	/// <summary>
	/// Throws NotReadyException while any domain sync is running. Otherwise results are read from
	/// the separate child sync-results object, not from this settings object.
	/// </summary>
	public IAdmSelfServiceClientEntraIdSyncResult[] GetLastSyncResultsForAllDomains()
	{
		if (PssClientEntraIdSynchronizer.Instance.IsAnyDomainSyncing())
		{
			throw new NotReadyException();
		}
		return AdmSelfServiceClientEntraIdSyncHelper.GetLastResults(BindToEntraIdSyncResultsObject());
	}

	/// <summary>
	/// Only the named domain's sync state is checked, and results are filtered by domain name
	/// ignoring case.
	/// </summary>
	public IAdmSelfServiceClientEntraIdSyncResult[] GetLastSyncResults(string domainName)
	{
		if (PssClientEntraIdSynchronizer.Instance.IsDomainSyncing(domainName))
		{
			throw new NotReadyException();
		}
		return AdmSelfServiceClientEntraIdSyncHelper.GetLastResults(BindToEntraIdSyncResultsObject(), domainName);
	}

	public void SyncAllDomains()
	{
		AdmSelfServiceClientSettingsHelper.SyncAllDomains(this);
	}

	public void Sync(string domainName)
	{
		AdmSelfServiceClientSettingsHelper.Sync(this, domainName);
	}

	/// <summary>
	/// Relative name of the child object under the self-service client settings container that
	/// holds the serialized sync results.
	/// </summary>
	internal const string EntraIdSyncObjectRdn = "CN=Entra ID synchronization";
	#endregion

	#region Instance methods (IAdmTop)
	/// <summary>
	/// Links this type to its pipelined class and its primary interface; it is shared by all
	/// instances.
	/// </summary>
	private static readonly AdmObjectTypeInfo objectTypeInfo =
		new AdmObjectTypeInfo(typeof(AdmSelfServiceClientSettingsPipelined),
							  typeof(IAdmSelfServiceClientSettings));

	public override AdmObjectTypeInfo ObjectTypeInfo
	{
		get { return objectTypeInfo; }
	}
	#endregion

	#region Overrides
	protected override AdmObjectPipelined CreatePipelinedObject()
	{
		return new AdmSelfServiceClientSettingsPipelined(this);
	}

	/// <summary>
	/// The base write runs first, so if it throws, the sync settings check and service connection
	/// point update are skipped.
	/// </summary>
	protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
	{
		base.ModifyObject(writePropertiesContext);
		PssClientEntraIdSynchronizer.Instance.VerifyPssSettingsChanges();
		ServiceConnectionPointServices.UpdateAllServiceConnectionPoints();
	}
	/// <summary>
	/// Adds the run-now handler after the base handlers, so writes to
	/// "adm-SelfServiceClientSyncRunNow" are intercepted.
	/// </summary>
	protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
	{
		base.AddCustomPropertyHandlers(handlers);
		handlers.Add(customPropertyHandlers);
	}
	#endregion

	#region Helpers
	/// <summary>
	/// A single static collection shared by all instances; it holds only the run-now handler.
	/// </summary>
	private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
		new CustomPropertyHandlerCollection(
			new SyncRunNowPropertyHandler()
		);

	/// <summary>
	/// Turns a write to a case-ignore string attribute into a sync request. The attribute never
	/// returns stored values.
	/// </summary>
	internal class SyncRunNowPropertyHandler : SingleCustomPropertyHandler
	{
		public SyncRunNowPropertyHandler()
			: base("adm-SelfServiceClientSyncRunNow",
				  false,
				  ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
		{
		}

		/// <summary>
		/// Writing this value syncs all managed domains instead of a single named one.
		/// </summary>
		public const string ValueRunSyncAll = "*";

		/// <summary>
		/// Win32 error code turned into an HRESULT when the written value cannot be read as a
		/// string.
		/// </summary>
		private const int ErrorDsUnwillingToPerform = 8245;

		/// <summary>
		/// Reads always return null, so the attribute exposes no values.
		/// </summary>
		protected override object[] FetchPropertyValues(ReadPropertiesContext context)
		{
			return null;
		}
		protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
		{
			if (propertyModification == null)
				throw new ArgumentNullException("propertyModification");
			if (context == null)
				throw new ArgumentNullException("context");

			// The base handler runs before any sync is started.
			base.WriteProperty(propertyModification, context);
			try
			{
				// If the value cannot be converted to a string, InvalidCastException is thrown and
				// mapped to a COM error below.
				string domainName = propertyModification.GetValue<string>();
				if (domainName == ValueRunSyncAll)
				{
					PssClientEntraIdSynchronizer.Instance.SyncManagedDomains(true);
					return;
				}
				else
				{
					// Any value other than "*" is looked up as a managed domain name; an unknown
					// name gives null and falls through to the exception.
					ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomain(domainName);
					if (managedDomain != null)
					{
						PssClientEntraIdSynchronizer.Instance.SyncDomain(managedDomain, true);
						return;
					}
				}
				// Reached only for an unknown domain; this exception is not caught by the
				// InvalidCastException handler and propagates as is.
				throw new InvalidOperationException();
			}
			catch (InvalidCastException ex)
			{
				// Rethrows the cast failure as a COM exception carrying the Win32 code above, with
				// the original exception attached.
				throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform), ex).CreateException();
			}
		}
	}
	
	/// <summary>
	/// Builds the path from the "SelfServiceClientSettings" container plus the child RDN, then
	/// binds with no client context. It is called on each sync-results query, so no binding is
	/// cached.
	/// </summary>
	public static IAdmObject BindToEntraIdSyncResultsObject()
	{
		AdsPath path = BackendInfo.GetContainerPath("SelfServiceClientSettings").CreateChildPath(EntraIdSyncObjectRdn);
		IAdmObject obj = AdmObjectBinder.BindToObject(path, (ClientContext)null, false, (string[])null);
		return obj;
	}
	#endregion
}
}
