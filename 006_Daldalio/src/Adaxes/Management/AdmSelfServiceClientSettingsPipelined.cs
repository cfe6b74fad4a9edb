/*
 * Exposes self-service client settings through a pipelined ADSI object, mapping each scalar
 * property onto a named directory attribute through the inherited Get and Put calls. Composite
 * settings are read and written through AdmSelfServiceClientSettingsHelper, which is handed this
 * wrapper so the work stays on the pipelined path; these are offline password reset, credentials
 * cache notifications, the FileVault prompt and Entra ID domains. Entra ID policy lookups reach
 * the helper with only a device type and domain. Last sync results skip the pipeline and come from
 * the non-pipelined AdmSelfServiceClientSettings given to the constructor.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Untyped IDispatch holder of the AdmSelfServiceClientSettings class.
    /// AdmSelfServiceClientSettingsPipelined represents a pipelined ADSI object.
    /// </summary>
    [ComVisible(true)]
    public class AdmSelfServiceClientSettingsPipelined
            : AdmContainerPipelined,
                IAdmSelfServiceClientSettings2,
                IAdmSelfServiceClientSettings3,
                IAdmSelfServiceClientSettings4,
                IAdmSelfServiceClientSettings5,
                IAdmSelfServiceClientSettings6,
                IAdmSelfServiceClientEntraIdIntegration
    {

        #region constructors

        // construction

        /// <exclude />
        public AdmSelfServiceClientSettingsPipelined(AdmSelfServiceClientSettings nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        #endregion //constructors

        #region IAdmSelfServiceClientSettings

        /// <exclude />
        public bool Enabled
        {
            // Get returns an object that is unboxed straight to bool. This works only when the
            // attribute holds a boolean, because unboxing a null result throws;
            // WrappingCredentialProviderEnabled reads through a nullable instead.
            get { return (bool)Get("adm-WinlogonResetPasswordEnabled"); }
            set { Put("adm-WinlogonResetPasswordEnabled", value); }
        }

        /// <exclude />
        public String Text
        {
            get { return (String)Get("adm-WinlogonResetPasswordText"); }
            set { Put("adm-WinlogonResetPasswordText", value); }
        }

        /// <exclude />
        public String LinkText
        {
            get { return (String)Get("adm-WinlogonResetPasswordLinkText"); }
            set { Put("adm-WinlogonResetPasswordLinkText", value); }
        }

        /// <exclude />
        public String WebInterfaceUrl
        {
            get { return (String)Get("adm-WinlogonResetPasswordWebUiUrl"); }
            set { Put("adm-WinlogonResetPasswordWebUiUrl", value); }
        }

        /// <summary>
        /// The getter unboxes directly to Int32, so it expects the attribute value to come back as
        /// a boxed 32-bit integer.
        /// </summary>
        public Int32 SettingsPriority
        {
            get
            {
                return (Int32)Get("adm-WinlogonResetPasswordSettingsPriority");
            }
            set
            {
                Put("adm-WinlogonResetPasswordSettingsPriority", value);
            }
        }

        #endregion //IAdmSelfServiceClientSettings

        #region IAdmSelfServiceClientSettings2 members

        /// <exclude />
        public Boolean NotificationEnabled
        {
            get
            {
                return (Boolean)Get("adm-EnrollSysNotificationEnabled");
            }

            set
            {
                Put("adm-EnrollSysNotificationEnabled", value);
            }
        }

        /// <exclude />
        public Int32 NotificationIntervalMins
        {
            get
            {
                // No range check is made here, so any Int32, including zero or a negative number,
                // is passed to Put unchanged.
                return (Int32)Get("adm-EnrollSysNotificationIntervalMins");
            }
            set
            {
                Put("adm-EnrollSysNotificationIntervalMins", value);
            }
        }

        /// <exclude />
        public String NotificationTitle
        {
            get
            {
                return (String)Get("adm-EnrollSysNotificationTitle");
            }
            set
            {
                Put("adm-EnrollSysNotificationTitle", value);
            }
        }

        /// <exclude />
        public String NotificationText
        {
            get
            {
                return (String)Get("adm-EnrollSysNotificationText");
            }
            set
            {
                Put("adm-EnrollSysNotificationText", value);
            }
        }

        /// <exclude />
        public String EnrollWebInterfaceUrl
        {
            get
            {
                return (String)Get("adm-EnrollSysNotificationUrl");
            }
            set
            {
                Put("adm-EnrollSysNotificationUrl", value);
            }
        }

        public String EnrollConnectionProxy
        {
            get
            {
                return (String)Get("adm-EnrollSysNotificationProxy");
            }

            set
            {
                Put("adm-EnrollSysNotificationProxy", value);
            }
        }

        /// <exclude />
        public String NotificationMenuEnroll
        {
            get
            {
                return (String)Get("adm-EnrollSysNotificationMenuEnroll");
            }

            set
            {
                Put("adm-EnrollSysNotificationMenuEnroll", value);
            }
        }

        /// <exclude />
        public String NotificationMenuExit
        {
            get
            {
                return (String)Get("adm-EnrollSysNotificationMenuExit");
            }

            set
            {
                Put("adm-EnrollSysNotificationMenuExit", value);
            }
        }

        /// <exclude />
        public void PingIAdmSelfServiceClientSettings2()
        {
        }

        #endregion //IAdmSelfServiceClientSettings2 members

        #region IAdmSelfServiceClientSettings3

        /// <exclude />
        public bool UpdateCredentialsCacheEnabled
        {
            get { return (bool)Get("adm-UpdateCredentialsCacheEnabled"); }
            set { Put("adm-UpdateCredentialsCacheEnabled", value); }
        }

        /// <exclude />
        public bool OfflinePasswordResetEnabled
        {
            get { return (bool)Get("adm-OfflinePasswordResetEnabled"); }
            set { Put("adm-OfflinePasswordResetEnabled", value); }
        }

        /// <exclude />
        public IAdmOfflinePasswordResetSettings OfflinePasswordResetSettings
        {
            // The getter builds the settings object from this wrapper's attributes through the
            // helper. The setter refuses null before the helper is reached.
            get { return AdmSelfServiceClientSettingsHelper.GetOfflineSelfPasswordResetSettings(this); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                AdmSelfServiceClientSettingsHelper.SetOfflineSelfPasswordResetSettings(this, value);
            }
        }

        /// <exclude />
        public IAdmCredentialsCacheDisabledNotifications CredentialsCacheDisabledNotifications
        {
            // Same pattern as OfflinePasswordResetSettings: helper-built on read, and null
            // rejected on write.
            get { return AdmSelfServiceClientSettingsHelper.GetCredentialsCacheDisabledNotifications(this); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                AdmSelfServiceClientSettingsHelper.SetCredentialsCacheDisabledNotifications(this, value);
            }
        }

        /// <exclude />
        public bool UpdateCredentialsCacheErrorEnabled
        {
            get { return (bool)Get("adm-UpdateCredentialsCacheErrorEnabled"); }
            set { Put("adm-UpdateCredentialsCacheErrorEnabled", value); }
        }

        /// <exclude />
        public string UpdateCredentialsCacheError
        {
            get { return (string)Get("adm-UpdateCredentialsCacheError"); }
            // An empty string becomes null before Put, so "" and null are written the same way;
            // after setting "", a read returns whatever Get yields for an unset attribute, not "".
            set { Put("adm-UpdateCredentialsCacheError", String.IsNullOrEmpty(value) ? null : value); }
        }

        /// <exclude />
        public string OfflinePasswordResetInvalidResponseKeyError
        {
            get { return (string)Get("adm-OfflinePasswordResetInvalidResponseKeyError"); }
            // Uses the same empty-to-null normalization as UpdateCredentialsCacheError.
            set { Put("adm-OfflinePasswordResetInvalidResponseKeyError", String.IsNullOrEmpty(value) ? null : value); }
        }
        #endregion


        /// <exclude />
        public void PingIAdmSelfServiceClientSettings3()
        {
        }

		#region IAdmSelfServiceClientSettings4

		/// <exclude />
		public ADM_LOGINSCREENPOSITION_ENUM PositionOnLoginScreen
        {
            // The enum is written as its int value and unboxed straight to the enum on read. C#
            // permits this when the boxed int matches the enum's underlying type; for example, a
            // member with value 2 is stored as 2 and read back as that member.
            get { return (ADM_LOGINSCREENPOSITION_ENUM) Get("adm-PositionOnLoginScreen"); }
            set { Put("adm-PositionOnLoginScreen", (int)value); }
        }

        #endregion //IAdmSelfServiceClientSettings4

        /// <exclude />
        public void PingIAdmSelfServiceClientSettings4()
        {
        }

        #region IAdmSelfServiceClientSettings5
        public bool FileVaultSyncPromptEnabled
        {
            get { return (bool)Get("adm-FileVaultSyncPromptEnabled"); }
            set { Put("adm-FileVaultSyncPromptEnabled", value); }
        }

		/// <exclude />
		public IAdmFileVaultSyncPromptSettings GetFileVaultSyncPromptSettings ()
        {
            // These settings are read and written through a method pair rather than a property.
            // Both methods hand this wrapper to the helper, which does the attribute mapping.
            return AdmSelfServiceClientSettingsHelper.GetFileVaultSyncPromptSettings(this);
        }

		/// <exclude />
		public void SetFileVaultSyncPromptSettings (IAdmFileVaultSyncPromptSettings settingsArg)
        {
            AdmSelfServiceClientSettingsHelper.SetFileVaultSyncPromptSettings(this, settingsArg);
        }
        #endregion

        #region IAdmSelfServiceClientSettings6
        
        /// <exclude />
		public String WrappingCredentialProviderId
        {
            get { return (String)Get("adm-WrappingCredProviderId"); }
            set { Put("adm-WrappingCredProviderId", value); }
        }

        /// <exclude />
        public String WrappingCredentialProviderDisplayName
        {
            get { return (String)Get("adm-WrappingCredProviderDisplayName"); }
            set { Put("adm-WrappingCredProviderDisplayName", value); }
        }

        /// <exclude />
        public Boolean WrappingCredentialProviderEnabled
        {
            // GetPropertyValue is cast to a nullable bool, so a null result yields false instead
            // of an exception. The setter still writes a plain bool.
            get { return ((Boolean?)GetPropertyValue("adm-WrappingCredProviderEnabled")).GetValueOrDefault(); }
            set { Put("adm-WrappingCredProviderEnabled", value); }
        }

        #endregion

        #region IAdmSelfServiceClientEntraIdIntegration
        /// <exclude />
        public bool EntraIdEnabled
        {
            // Reads through AdsiHelper.GetAttributeValue<bool>, passing this wrapper and two fixed
            // false arguments, rather than unboxing a Get result; the setter uses a plain Put.
            get { return AdsiHelper.GetAttributeValue<bool>(this, "adm-EntraIdIntegrationEnabled", false, false); }
            set { Put("adm-EntraIdIntegrationEnabled", value); }
        }

        /// <exclude />
        public IAdmEntraIdIntegrationDomainSettings[] EntraIdDomains
        {
            // The helper converts the domain settings array in both directions, using this wrapper
            // as the attribute source and target.
            get { return AdmSelfServiceClientSettingsHelper.GetEntraDomainsIntegrationSettings(this); }
            set { AdmSelfServiceClientSettingsHelper.SetEntraDomainsIntegrationSettings(this, value); }
        }

        /// <exclude />
        public IAdmEntraIdDomainPolicy[] GetWinDevicePolicies(string domainName)
        {
            // Unlike the other helper calls, policy lookups receive no object reference: only the
            // device type, here Windows, and the domain name select the result.
            return AdmSelfServiceClientSettingsHelper.GetPolicies(ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN, domainName);
        }

        /// <exclude />
        public IAdmEntraIdDomainPolicy GetWinDevicePolicy(string domainName, string policyId)
        {
            // The helper takes the policy ID first, then the device type, then the domain name,
            // while this method takes the domain name first.
            return AdmSelfServiceClientSettingsHelper.GetPolicy(policyId, ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN, domainName);
        }

        /// <exclude />
        public IAdmEntraIdDomainPolicy[] GetMacOsDevicePolicies(string domainName)
        {
            return AdmSelfServiceClientSettingsHelper.GetPolicies(ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC, domainName);
        }

        /// <exclude />
        public IAdmEntraIdDomainPolicy GetMacOsDevicePolicy(string domainName, string policyId)
        {
            // Same lookup as GetWinDevicePolicy, with the macOS device type.
            return AdmSelfServiceClientSettingsHelper.GetPolicy(policyId, ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC, domainName);
        }

        /// <exclude />
        public IAdmSelfServiceClientEntraIdSyncResult[] GetLastSyncResultsForAllDomains()
        {
            // The wrapped object is cast back to AdmSelfServiceClientSettings, the type the
            // constructor requires, and asked for the results directly rather than through the
            // pipeline.
            return ((AdmSelfServiceClientSettings)NonPipelinedObject).GetLastSyncResultsForAllDomains();
        }

        /// <exclude />
        public IAdmSelfServiceClientEntraIdSyncResult[] GetLastSyncResults(string domainName)
        {
            return ((AdmSelfServiceClientSettings)NonPipelinedObject).GetLastSyncResults(domainName);
        }

        /// <exclude />
        public void SyncAllDomains()
        {
            // Starting a sync goes through the helper with this wrapper, while reading results
            // uses the non-pipelined object; Sync below does the same for one named domain.
            AdmSelfServiceClientSettingsHelper.SyncAllDomains(this);
        }

        /// <exclude />
        public void Sync(string domainName)
        {
            AdmSelfServiceClientSettingsHelper.Sync(this, domainName);
        }
        #endregion
    }
}
