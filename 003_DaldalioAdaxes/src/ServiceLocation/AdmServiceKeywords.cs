namespace Daldalio.Adaxes.ServiceLocation {

    /// <summary>
    /// Defines constants that represent Adaxes Service keywords.
    /// </summary>
    internal static class AdmServiceKeywords {

        /// <summary>
        /// Constant representing the ConfigurationSetId keyword.
        /// Holds the value - &quot;Instance.ConfigurationSet&quot;.
        /// </summary>
        public const string ConfigurationSetId = "Instance.ConfigurationSet";
        
        /// <summary>
        /// Constant representing the SiteName keyword.
        /// Holds the value - &quot;Instance.Site&quot;.
        /// </summary>
        public const string SiteName = "Instance.Site";
        
        /// <summary>
        /// Constant representing the Incomplete keyword.
        /// Holds the value - &quot;Incomplete&quot;.
        /// </summary>
        public const string Incomplete = "Incomplete";
        
        /// <summary>
        /// Constant representing the InstanceId keyword.
        /// Holds the value - &quot;Instance.Id&quot;.
        /// </summary>
        public const string InstanceId = "Instance.Id";
        
        /// <summary>
        /// Constant representing the ManagedDomains keyword.
        /// Holds the value - &quot;Instance.ManagedDomains&quot;.
        /// </summary>
        public const string ManagedDomains = "Instance.ManagedDomains";
        
        /// <summary>
        /// Constant representing the Version keyword.
        /// Holds the value - &quot;Instance.Version&quot;.
        /// </summary>
        public const string Version = "Instance.Version";

        /// <summary>
        /// Constant representing the DnsHostName keyword.
        /// Holds the value - &quot;Instance.DnsHostName&quot;.
        /// </summary>
        public const string DnsHostName = "Instance.DnsHostName";

        /// <summary>
        /// Constant representing the BackendId keyword.
        /// Holds the value - &quot;Backend.ConfigurationSet&quot;.
        /// </summary>
        public const string BackendId = "Backend.ConfigurationSet";
        
        /// <summary>
        /// Constant representing the BackendDnsHostName keyword.
        /// Holds the value - &quot;Backend.DnsHostName&quot;.
        /// </summary>
        public const string BackendDnsHostName = "Backend.DnsHostName";
        
        /// <summary>
        /// Constant representing the BackendPort keyword.
        /// Holds the value - &quot;Backend.Port&quot;.
        /// </summary>
        public const string BackendPort = "Backend.Port";
        
        /// <summary>
        /// Constant representing the BackendSslPort keyword.
        /// Holds the value - &quot;Backend.SslPort&quot;.
        /// </summary>
        public const string BackendSslPort = "Backend.SslPort";
        
        /// <summary>
        /// Constant representing the BackendServerName keyword.
        /// Holds the value - &quot;Backend.ServerName&quot;.
        /// </summary>
        public const string BackendServerName = "Backend.ServerName";

        /// <summary>
        /// Constant representing the WinlogonResetPasswordEnabled keyword.
        /// Holds the value - &quot;WinlogonResetPassword.Enabled&quot;.
        /// </summary>
        public const string WinlogonResetPasswordEnabled = "WinlogonResetPassword.Enabled";
        
        /// <summary>
        /// Constant representing the WinlogonResetPasswordText keyword.
        /// Holds the value - &quot;WinlogonResetPassword.Text&quot;.
        /// </summary>
        public const string WinlogonResetPasswordText = "WinlogonResetPassword.Text";
        
        /// <summary>
        /// Constant representing the WinlogonResetPasswordLinkText keyword.
        /// Holds the value - &quot;WinlogonResetPassword.LinkText&quot;.
        /// </summary>
        public const string WinlogonResetPasswordLinkText = "WinlogonResetPassword.LinkText";
        
        /// <summary>
        /// Constant representing the WinlogonResetPasswordWebUiUrl keyword.
        /// Holds the value - &quot;WinlogonResetPassword.WebUiUrl&quot;.
        /// </summary>
        public const string WinlogonResetPasswordWebUiUrl = "WinlogonResetPassword.WebUiUrl";
        
        /// <summary>
        /// Constant representing the WinlogonResetPasswordSettingsPriority keyword.
        /// Holds the value - &quot;WinlogonResetPassword.SettingsPriority&quot;.
        /// </summary>
        public const string WinlogonResetPasswordSettingsPriority = "WinlogonResetPassword.SettingsPriority";

        /// <summary>
        /// Constant representing the EnrollSysNotificationEnabled keyword.
        /// Holds the value - &quot;EnrollSysNotification.Enabled&quot;.
        /// </summary>
        public const string EnrollSysNotificationEnabled = "EnrollSysNotification.Enabled";
        
        /// <summary>
        /// Constant representing the EnrollSysNotificationIntervalMins keyword.
        /// Holds the value - &quot;EnrollSysNotification.IntervalMins&quot;.
        /// </summary>
        public const string EnrollSysNotificationIntervalMins = "EnrollSysNotification.IntervalMins";
        
        /// <summary>
        /// Constant representing the EnrollSysNotificationTitle keyword.
        /// Holds the value - &quot;EnrollSysNotification.Title&quot;.
        /// </summary>
        public const string EnrollSysNotificationTitle = "EnrollSysNotification.Title";
        
        /// <summary>
        /// Constant representing the EnrollSysNotificationText keyword.
        /// Holds the value - &quot;EnrollSysNotification.Text&quot;.
        /// </summary>
        public const string EnrollSysNotificationText = "EnrollSysNotification.Text";
        
        /// <summary>
        /// Constant representing the EnrollSysNotificationUrl keyword.
        /// Holds the value - &quot;EnrollSysNotification.Url&quot;.
        /// </summary>
        public const string EnrollSysNotificationUrl = "EnrollSysNotification.Url";
        
        /// <summary>
        /// Constant representing the EnrollSysNotificationProxy keyword.
        /// Holds the value - &quot;EnrollSysNotification.Proxy&quot;.
        /// </summary>
        public const string EnrollSysNotificationProxy = "EnrollSysNotification.Proxy";
        
        /// <summary>
        /// Constant representing the EnrollSysNotificationMenuEnroll keyword.
        /// Holds the value - &quot;EnrollSysNotification.MenuEnroll&quot;.
        /// </summary>
        public const string EnrollSysNotificationMenuEnroll = "EnrollSysNotification.MenuEnroll";

        /// <summary>
        /// Constant representing the EnrollSysNotificationMenuExit keyword.
        /// Holds the value - &quot;EnrollSysNotification.MenuExit&quot;.
        /// </summary>
        public const string EnrollSysNotificationMenuExit = "EnrollSysNotification.MenuExit";

        /// <summary>
        /// Constant representing the UpdateCredentialsCacheEnabled keyword.
        /// Holds the value - &quot;UpdateCredentialsCache.Enabled&quot;.
        /// </summary>
        public const string UpdateCredentialsCacheEnabled = "UpdateCredentialsCache.Enabled";
        
        /// <summary>
        /// Constant representing the OfflinePasswordResetPrefix keyword.
        /// Holds the value - &quot;OfflinePasswordReset.&quot;.
        /// </summary>
        public const string OfflinePasswordResetPrefix = "OfflinePasswordReset.";
        
        /// <summary>
        /// Constant representing the OfflinePasswordResetEnabled keyword.
        /// Holds the value - &quot;OfflinePasswordReset.Enabled&quot;.
        /// </summary>
        public const string OfflinePasswordResetEnabled = "OfflinePasswordReset.Enabled";

        /// <summary>
        /// Constant representing the CredentialsCacheDisabledNotificationPrefix keyword.
        /// Holds the value - &quot;CredentialsCacheDisabledNotification.&quot;.
        /// </summary>
        public const string CredentialsCacheDisabledNotificationPrefix = "CredentialsCacheDisabledNotification.";

        /// <summary>
        /// Constant representing the UpdateCredentialsCacheError keyword.
        /// Holds the value - &quot;UpdateCredentialsCache.Error&quot;.
        /// </summary>
        public const string UpdateCredentialsCacheError = "UpdateCredentialsCache.Error";

        /// <summary>
        /// Constant representing the OfflinePasswordResetInvalidResponseKeyError keyword.
        /// Holds the value - &quot;OfflinePasswordReset.InvalidResponseKeyError&quot;.
        /// </summary>
        public const string OfflinePasswordResetInvalidResponseKeyError = "OfflinePasswordReset.InvalidResponseKeyError";

        /// <summary>
        /// Constant representing the WinlogonResetPasswordPositionOnLoginScreen keyword.
        /// Holds the value - &quot;WinlogonResetPassword.PositionOnLoginScreen&quot;.
        /// </summary>
        public const string WinlogonResetPasswordPositionOnLoginScreen = "WinlogonResetPassword.PositionOnLoginScreen";
        
        /// <summary>
        /// Constant representing the ConfigurationSetPublicKey keyword.
        /// Holds the value - &quot;ConfigurationSet.Key&quot;.
        /// </summary>
        public const string ConfigurationSetPublicKey = "ConfigurationSet.Key";
        
        /// <summary>
        /// Constant representing the FileVaultSyncPromptEnabled keyword.
        /// Holds the value - &quot;FileVaultSyncPrompt.Enabled&quot;.
        /// </summary>
        public const string FileVaultSyncPromptEnabled = "FileVaultSyncPrompt.Enabled";
        
        /// <summary>
        /// Constant representing the WrappingCredProviderId keyword.
        /// Holds the value - &quot;WrappingCredentialProvider.Id&quot;.
        /// </summary>
        public const string WrappingCredProviderId = "WrappingCredentialProvider.Id";
        
        /// <summary>
        /// Constant representing the WrappingCredProviderDisplayName keyword.
        /// Holds the value - &quot;WrappingCredentialProvider.DisplayName&quot;.
        /// </summary>
        public const string WrappingCredProviderDisplayName = "WrappingCredentialProvider.DisplayName";
        
    }//class
}//ns
