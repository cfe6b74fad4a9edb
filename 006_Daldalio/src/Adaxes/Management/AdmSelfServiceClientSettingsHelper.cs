/*
 * Reads and writes the self-service client settings held as attributes of a directory object, and
 * turns them into a flat keyword dictionary. Settings stored as key-value pairs go through
 * AdsiHelper's key-value helpers and a settings class that loads or saves that dictionary. Entra
 * ID integration settings live as one serialized document in a single attribute and are merged
 * with the managed Azure AD domains. Policy lookups retry once after resetting the domain's Graph
 * client. Sync requests are made by writing a domain name, or "*" for all domains, to a run-now
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;

namespace Daldalio.Adaxes.Management
{
    internal static class AdmSelfServiceClientSettingsHelper
    {
        #region Offline Password Reset

        /// <summary>
        /// Reads the stored key-value pairs and loads them into a fresh settings object; nothing is
        /// cached between calls, so each call reflects the attribute's current value.
        /// </summary>
        public static AdmOfflinePasswordResetSettings GetOfflineSelfPasswordResetSettings(IAdmObject admObject)
        {
            IDictionary<string, string> values = AdsiHelper.GetKeyValuePairValues(admObject, "adm-OfflineSelfPasswordResetSettings");
            var settings = new AdmOfflinePasswordResetSettings();
            settings.Load(values);

            return settings;
        }

        public static void SetOfflineSelfPasswordResetSettings(IAdmObject admObject, IAdmOfflinePasswordResetSettings value)
        {
            // The current pairs are read first and handed to Save, which updates that same
            // dictionary before it is written back. Save gets a null second argument here, while
            // AddKeywordsForSelfServiceClient passes a keyword prefix such as
            // "OfflinePasswordReset." in that position.
            IDictionary<string, string> values = AdsiHelper.GetKeyValuePairValues(admObject, "adm-OfflineSelfPasswordResetSettings");
            ((AdmOfflinePasswordResetSettings)value).Save(values, null);
            AdsiHelper.SetKeyValuePairValues(admObject, "adm-OfflineSelfPasswordResetSettings", values);
        }

        #endregion

        #region Credentials cache

        public static AdmCredentialsCacheDisabledNotifications GetCredentialsCacheDisabledNotifications(IAdmObject admObject)
        {
            // Same read-then-load pattern as the offline reset settings, against its own
            // attribute.
            IDictionary<string, string> values = AdsiHelper.GetKeyValuePairValues(admObject, "adm-CredentialsCacheDisabledNotifications");
            var settings = new AdmCredentialsCacheDisabledNotifications();
            settings.Load(values);

            return settings;
        }

        public static void SetCredentialsCacheDisabledNotifications(IAdmObject admObject, IAdmCredentialsCacheDisabledNotifications value)
        {
            IDictionary<string, string> values = AdsiHelper.GetKeyValuePairValues(admObject, "adm-CredentialsCacheDisabledNotifications");
            ((AdmCredentialsCacheDisabledNotifications)value).Save(values, null, true);
            AdsiHelper.SetKeyValuePairValues(admObject, "adm-CredentialsCacheDisabledNotifications", values);
        }

        #endregion

        #region FileVault

        public static AdmFileVaultSyncPromptSettings GetFileVaultSyncPromptSettings(IAdmObject obj)
        {
            // Unlike the two getters above, a null object is rejected up front with
            // ArgumentNullException.
            if (obj == null)
                throw new ArgumentNullException("obj");

            IDictionary<string, string> values = AdsiHelper.GetKeyValuePairValues(obj, "adm-FileVaultSyncPromptSettings");
            var settings = new AdmFileVaultSyncPromptSettings();
            settings.Init(values);

            return settings;
        }

        public static void SetFileVaultSyncPromptSettings(IAdmObject obj, IAdmFileVaultSyncPromptSettings settings)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (settings == null)
                throw new ArgumentNullException("settings");

            // The as-cast yields null for any other implementation of the interface, which is
            // turned into an explicit InvalidCastException.
            var admSettings = settings as AdmFileVaultSyncPromptSettings;
            if (admSettings == null)
                throw new InvalidCastException();

            // The caller's object is not written directly: its Values are passed through Init on a
            // new instance, and that instance's Values are what get stored.
            var copy = new AdmFileVaultSyncPromptSettings();
            copy.Init(admSettings.Values);
            AdsiHelper.SetKeyValuePairValues(obj, "adm-FileVaultSyncPromptSettings", copy.Values);
        }

        #endregion FileVault

        #region Entra

        /// <summary>
        /// Builds one entry per managed Azure AD domain, keyed case-insensitively by name. A
        /// default entry comes first and is replaced by the stored entry when one exists. Example:
        /// managed Azure AD domains "a.com" and "b.com", stored entries "A.COM" and "c.com": the
        /// result holds the stored "A.COM" settings and a default "b.com", and "c.com" is dropped
        /// because it is not a managed domain.
        /// </summary>
        public static IAdmEntraIdIntegrationDomainSettings[] GetEntraDomainsIntegrationSettings(IAdmObject obj)
        {
            Dictionary<string, IAdmEntraIdIntegrationDomainSettings> result = new Dictionary<string, IAdmEntraIdIntegrationDomainSettings>(StringComparer.OrdinalIgnoreCase);

            foreach (var domain in Daldalio.Adaxes.Directory.Configuration.ManagedDomainServices.AllManagedDomains)
            {
                if (domain.DirectoryType == Daldalio.Adaxes.Directory.DirectoryType.AzureAD)
                {
                    // Add throws ArgumentException if two managed Azure AD domains have names that
                    // differ only in case.
                    result.Add(domain.Name, new AdmEntraIdIntegrationDomainSettings(domain.Name));
                }
            }

            // The stored document is read directly from the attribute; what Deserialize returns
            // when the attribute is empty is decided by that method.
            var domains = EntraIdIntegrationDomainsDocument.Deserialize(obj.GetAttributeValue<string>("adm-EntraIdIntegrationDomains"));
            foreach (var d in domains)
            {
                if (result.ContainsKey(d.DomainName))
                {
                    result[d.DomainName] = d;
                }
            }
            return result.Values.ToArray();
        }

        /// <summary>
        /// Merges rather than replaces: stored entries are loaded first, then each new item
        /// overwrites the entry with the same case-insensitive domain name. Stored domains absent
        /// from newItems stay in the document, so this method cannot remove an entry. newItems must
        /// not be null, since the foreach would throw NullReferenceException.
        /// </summary>
        public static void SetEntraDomainsIntegrationSettings(IAdmObject obj, IAdmEntraIdIntegrationDomainSettings[] newItems)
        {
            Dictionary<string, IAdmEntraIdIntegrationDomainSettings> map = new Dictionary<string, IAdmEntraIdIntegrationDomainSettings>(StringComparer.OrdinalIgnoreCase);
            var existingItems = EntraIdIntegrationDomainsDocument.Deserialize(obj.GetAttributeValue<string>("adm-EntraIdIntegrationDomains"));
            foreach (var e in existingItems)
            {
                // The indexer is used instead of Add so that duplicate names in the stored
                // document do not throw; the last one wins.
                map[e.DomainName] = e;
            }
            foreach (var i in newItems)
            {
                map[i.DomainName] = i;
            }
            string value = EntraIdIntegrationDomainsDocument.Serialize(map.Values.ToArray());
            obj.SetStringValue("adm-EntraIdIntegrationDomains", value);
        }

        /// <summary>
        /// Returns the first stored entry whose name matches case-insensitively. If none matches, a
        /// new default object for the requested name is returned, even when that domain is not
        /// managed, and nothing is written back.
        /// </summary>
        public static IAdmEntraIdIntegrationDomainSettings GetEntraDomainIntegrationSettings(IAdmObject obj, string domainName)
        {
            var d = EntraIdIntegrationDomainsDocument.Deserialize(obj.GetAttributeValue<string>("adm-EntraIdIntegrationDomains"));
            foreach (var item in d)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(domainName, item.DomainName))
                {
                    return item;
                }
            }
            return new AdmEntraIdIntegrationDomainSettings(domainName);
        }

        /// <summary>
        /// The domain must be in operating state before any provider is created. The permission
        /// check runs outside the try block, so a missing permission is reported directly and never
        /// triggers the retry.
        /// </summary>
        public static IAdmEntraIdDomainPolicy[] GetPolicies(ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, string domainName)
        {
            var domain = Daldalio.Adaxes.Directory.Configuration.ManagedDomainServices.GetManagedDomain(domainName);
            domain.Status.EnsureOperating();

            var provider = PssClientEntraIdSyncPolicyProvider.GetProvider(type, domain, null);
            provider.ThrowIfPermissionIsNotGranted();
            try
            {
                return provider.GetAll();
            }
            catch
            {
                // Any exception from the first GetAll resets the Graph client for this domain and
                // makes exactly one more attempt with a new provider; a second failure propagates
                // to the caller.
                GraphServiceClientProvider.Instance.ResetForDomain(domainName);
                provider = PssClientEntraIdSyncPolicyProvider.GetProvider(type, domain, null);
                return provider.GetAll();
            }
        }

        /// <summary>
        /// Same flow as GetPolicies for a single policy: operating-state check, permission check,
        /// then one retry after a Graph client reset if the first Get throws.
        /// </summary>
        public static IAdmEntraIdDomainPolicy GetPolicy(string policyId, ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, string domainName)
        {
            var domain = Daldalio.Adaxes.Directory.Configuration.ManagedDomainServices.GetManagedDomain(domainName);
            domain.Status.EnsureOperating();

            var provider = PssClientEntraIdSyncPolicyProvider.GetProvider(type, domain, null);
            provider.ThrowIfPermissionIsNotGranted();
            try
            {
                return provider.Get(policyId);
            }
            catch
            {
                GraphServiceClientProvider.Instance.ResetForDomain(domainName);
                provider = PssClientEntraIdSyncPolicyProvider.GetProvider(type, domain, null);
                return provider.Get(policyId);
            }
        }

        #endregion

        public static void SyncAllDomains(IAdmObject obj)
        {
            // "*" is the domain name value that stands for all domains in the run-now request.
            Sync(obj, "*");
        }

        /// <summary>
        /// Put stages the domain name in the object's property cache; SetInfoEx is then given only
        /// this attribute name, so the write covers just that value and no other pending changes.
        /// </summary>
        public static void Sync(IAdmObject obj, string domainName)
        {
            ((IADs)obj).Put("adm-SelfServiceClientSyncRunNow", domainName);
            ((IAdmTop)obj).SetInfoEx(new object[] { "adm-SelfServiceClientSyncRunNow" });
        }

        /// <summary>
        /// Every key is added with Dictionary.Add, so the dictionary must not already hold any key
        /// written here; calling twice with the same dictionary throws ArgumentException. Enabled
        /// flags are always emitted as "1" or "0", while the other values appear only when set.
        /// </summary>
        public static void AddKeywordsForSelfServiceClient(IAdmObject admObject, Dictionary<string, string> keywords)
        {
            // The attributes read below are all listed here, so a single GetInfoEx call loads them
            // into the property cache before they are read through IADsPropertyList.
            var admProperties = new[]
            {
                "adm-WinlogonResetPasswordEnabled",
                "adm-WinlogonResetPasswordText",
                "adm-WinlogonResetPasswordLinkText",
                "adm-WinlogonResetPasswordWebUiUrl",
                "adm-WinlogonResetPasswordSettingsPriority",
                "adm-EnrollSysNotificationEnabled",
                "adm-EnrollSysNotificationIntervalMins",
                "adm-EnrollSysNotificationTitle",
                "adm-EnrollSysNotificationText",
                "adm-EnrollSysNotificationUrl",
                "adm-EnrollSysNotificationProxy",
                "adm-EnrollSysNotificationMenuEnroll",
                "adm-EnrollSysNotificationMenuExit",
                "adm-UpdateCredentialsCacheEnabled",
                "adm-OfflinePasswordResetEnabled",
                "adm-OfflineSelfPasswordResetSettings",
                "adm-CredentialsCacheDisabledNotifications",
                "adm-UpdateCredentialsCacheErrorEnabled",
                "adm-UpdateCredentialsCacheError",
                "adm-OfflinePasswordResetInvalidResponseKeyError",
                "adm-PositionOnLoginScreen",
                "adm-FileVaultSyncPromptEnabled",
                "adm-FileVaultSyncPromptSettings",
                "adm-WrappingCredProviderId",
                "adm-WrappingCredProviderEnabled",
                "adm-WrappingCredProviderDisplayName"
            };

            ((IADs)admObject).GetInfoEx(admProperties, 0);
            IADsPropertyList pl = (IADsPropertyList)admObject;

            bool winlogonResetPasswordEnabled = AdsiHelper.GetAttributeValue<bool>(pl, "adm-WinlogonResetPasswordEnabled", false);
            keywords.Add("WinlogonResetPassword.Enabled", (winlogonResetPasswordEnabled ? "1" : "0"));

            var settingsPriority = AdsiHelper.GetAttributeValue<int>(pl, "adm-WinlogonResetPasswordSettingsPriority", 0);
            // Zero counts as not configured, so the priority key is omitted; for example, 5 is
            // written as "5" using invariant formatting.
            if (settingsPriority != 0)
                keywords.Add("WinlogonResetPassword.SettingsPriority", settingsPriority.ToString(CultureInfo.InvariantCulture));

            // The text, link, URL, offline reset, credentials cache and screen position keys are
            // produced only while Winlogon password reset is enabled; when it is off, only its
            // Enabled flag and the priority appear.
            if (winlogonResetPasswordEnabled)
            {
                string resetPasswordMessageText = AdsiHelper.GetAttributeValue<string>(pl, "adm-WinlogonResetPasswordText", string.Empty);
                if (!string.IsNullOrEmpty(resetPasswordMessageText))
                    keywords.Add("WinlogonResetPassword.Text", resetPasswordMessageText);

                string resetPasswordLinkText = AdsiHelper.GetAttributeValue<string>(pl, "adm-WinlogonResetPasswordLinkText", string.Empty);
                if (!string.IsNullOrEmpty(resetPasswordLinkText))
                    keywords.Add("WinlogonResetPassword.LinkText", resetPasswordLinkText);

                string webUiUrl = AdsiHelper.GetAttributeValue<string>(pl, "adm-WinlogonResetPasswordWebUiUrl", string.Empty);
                if (!string.IsNullOrEmpty(webUiUrl))
                    keywords.Add("WinlogonResetPassword.WebUiUrl", webUiUrl);

                //Offline Password Reset

                bool updateCredentialsCacheEnabled = AdsiHelper.GetAttributeValue<bool>(pl, "adm-UpdateCredentialsCacheEnabled", false);
                keywords.Add("UpdateCredentialsCache.Enabled", updateCredentialsCacheEnabled ? "1" : "0");
                bool offlinePasswordResetEnabled = AdsiHelper.GetAttributeValue<bool>(pl, "adm-OfflinePasswordResetEnabled", false);
                keywords.Add("OfflinePasswordReset.Enabled", offlinePasswordResetEnabled ? "1" : "0");
                // Both flags are always written, but their detailed settings are added only when
                // at least one of them is on. The Save calls write straight into keywords under
                // the given prefixes.
                if (updateCredentialsCacheEnabled || offlinePasswordResetEnabled)
                {
                    // update cache and reset password offline
                    GetOfflineSelfPasswordResetSettings(admObject).Save(keywords, "OfflinePasswordReset.");
                    GetCredentialsCacheDisabledNotifications(admObject).Save(keywords, "CredentialsCacheDisabledNotification.", false);
                    bool updateCredentialsCacheErrorEnabled = AdsiHelper.GetAttributeValue<bool>(pl, "adm-UpdateCredentialsCacheErrorEnabled", false);
                    string updateCredentialsCacheError = AdsiHelper.GetAttributeValue<string>(pl, "adm-UpdateCredentialsCacheError", null);
                    // The cache error text needs both its own enabled flag and a non-empty value.
                    // The invalid response key error has no separate flag and is emitted whenever
                    // it is non-empty.
                    if (updateCredentialsCacheErrorEnabled && !string.IsNullOrEmpty(updateCredentialsCacheError))
                        keywords.Add("UpdateCredentialsCache.Error", updateCredentialsCacheError);
                    string offlinePasswordResetInvalidResponseKeyError = AdsiHelper.GetAttributeValue<string>(pl, "adm-OfflinePasswordResetInvalidResponseKeyError", null);
                    if (!string.IsNullOrEmpty(offlinePasswordResetInvalidResponseKeyError))
                        keywords.Add("OfflinePasswordReset.InvalidResponseKeyError", offlinePasswordResetInvalidResponseKeyError);
                }

                string position;
                // A missing attribute defaults to bottom-right, and the default arm also maps any
                // enum value not listed to "bottom-right", so this key always gets one of the four
                // strings.
                switch (AdsiHelper.GetAttributeValue<ADM_LOGINSCREENPOSITION_ENUM>(pl, "adm-PositionOnLoginScreen", ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_BOTTOMRIGHT))
                {
                    case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_BOTTOMRIGHT:
                        position = "bottom-right";
                        break;
                    case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_BOTTOMLEFT:
                        position = "bottom-left";
                        break;
                    case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_TOPRIGHT:
                        position = "top-right";
                        break;
                    case ADM_LOGINSCREENPOSITION_ENUM.ADM_LOGINSCREENPOSITION_TOPLEFT:
                        position = "top-left";
                        break;
                    default:
                        position = "bottom-right";
                        break;
                }
                keywords.Add("WinlogonResetPassword.PositionOnLoginScreen", position);
            }

            // Enroll notification

            bool enrollmentSysNotificationEnabled = AdsiHelper.GetAttributeValue<bool>(pl, "adm-EnrollSysNotificationEnabled", false);
            keywords.Add("EnrollSysNotification.Enabled", (enrollmentSysNotificationEnabled ? "1" : "0"));

            // As with Winlogon reset, only the Enabled flag is written when enrollment
            // notification is off.
            if (enrollmentSysNotificationEnabled)
            {
                int recurrenceInterval = AdsiHelper.GetAttributeValue<int>(pl, "adm-EnrollSysNotificationIntervalMins", 0);
                // An interval of zero is treated as unset and the key is omitted; for example, 90
                // becomes "90" with invariant formatting.
                if (recurrenceInterval != 0)
                    keywords.Add("EnrollSysNotification.IntervalMins", recurrenceInterval.ToString(NumberFormatInfo.InvariantInfo));

                string enrollSysNotificationTitle = AdsiHelper.GetAttributeValue<string>(pl, "adm-EnrollSysNotificationTitle", string.Empty);
                if (!string.IsNullOrEmpty(enrollSysNotificationTitle))
                    keywords.Add("EnrollSysNotification.Title", enrollSysNotificationTitle);

                string enrollSysNotificationText = AdsiHelper.GetAttributeValue<string>(pl, "adm-EnrollSysNotificationText", string.Empty);
                if (!string.IsNullOrEmpty(enrollSysNotificationText))
                    keywords.Add("EnrollSysNotification.Text", enrollSysNotificationText);

                string enrollSysNotificationUrl = AdsiHelper.GetAttributeValue<string>(pl, "adm-EnrollSysNotificationUrl", string.Empty);
                if (!string.IsNullOrEmpty(enrollSysNotificationUrl))
                    keywords.Add("EnrollSysNotification.Url", enrollSysNotificationUrl);

                string enrollSysNotificationProxy = AdsiHelper.GetAttributeValue<string>(pl, "adm-EnrollSysNotificationProxy", string.Empty);
                if (!string.IsNullOrEmpty(enrollSysNotificationProxy))
                    keywords.Add("EnrollSysNotification.Proxy", enrollSysNotificationProxy);

                string menuEnroll = AdsiHelper.GetAttributeValue<string>(pl, "adm-EnrollSysNotificationMenuEnroll", string.Empty);
                if (!string.IsNullOrEmpty(menuEnroll))
                    keywords.Add("EnrollSysNotification.MenuEnroll", menuEnroll);

                string menuExit = AdsiHelper.GetAttributeValue<string>(pl, "adm-EnrollSysNotificationMenuExit", string.Empty);
                if (!string.IsNullOrEmpty(menuExit))
                    keywords.Add("EnrollSysNotification.MenuExit", menuExit);
            }
            // FileVault

            bool fileVaultSyncPromptEnabled = AdsiHelper.GetAttributeValue<bool>(pl, "adm-FileVaultSyncPromptEnabled", false);
            keywords.Add("FileVaultSyncPrompt.Enabled", fileVaultSyncPromptEnabled ? "1" : "0");

            if (fileVaultSyncPromptEnabled)
            {
                // The FileVault prompt settings are loaded from their own attribute and write
                // their keys through SaveToKeywords only while the prompt is enabled.
                GetFileVaultSyncPromptSettings(admObject).SaveToKeywords(keywords);
            }

            string wrappingCredId = AdsiHelper.GetAttributeValue<string>(pl, "adm-WrappingCredProviderId", null);
            // The wrapping provider keys need both the enabled flag and a non-empty id. When they
            // are added, the display name is always written with them, as an empty string if the
            // attribute is unset.
            if (AdsiHelper.GetAttributeValue<bool>(pl, "adm-WrappingCredProviderEnabled", false) && !string.IsNullOrEmpty(wrappingCredId))
            {
                keywords.Add("WrappingCredentialProvider.Id", wrappingCredId);
                keywords.Add("WrappingCredentialProvider.DisplayName", AdsiHelper.GetAttributeValue<string>(pl, "adm-WrappingCredProviderDisplayName", string.Empty));
            }
        }
    }
}
