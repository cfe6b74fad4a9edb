using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Represents the names of credential managers.
    /// </summary>
    /// <remarks>
    /// IMPORTANT: The names must NEVER be changed!
    /// The new name will be interpreted as a new category in the storage 
    /// and all existing credentials will be stored in the old category in the storage.
    /// </remarks>
    public static class CredentialManagerNames
    {
        /// <summary>
        /// Represents the name of the <see cref="CredentialManager"/> instance that is related to <see cref="DomainAuthManager.DomainCredentialManager"/>.
        /// </summary>
        internal const string DomainCredentialManager = "DomainCredentialManager";

        /// <summary>
        /// Represents the name of the <see cref="CredentialManager"/> instance that is related to <see cref="ExternalDbProvider"/>.
        /// </summary>
        internal const string ExternalDbCredentialManager = "ExternalDBCredentialManager";

        /// <summary>
        /// Represents the name of the <see cref="CredentialManager"/> instance that is related to <see cref="MailSettingsProvider"/>.
        /// </summary>
        internal const string MailSettingsCredentialManager = "MailSettingsCredentialManager";

        /// <summary>
        /// Represents the name of the <see cref="CredentialManager"/> instance that is used to store credentials for RunScript onBehalfOf action
        /// </summary>
        internal const string RunScriptAsCredentialManager = "RunScriptActionCredentialManager";

        /// <summary>
        /// Represents the name of the <see cref="CredentialManager"/> instance that is used to store credentials for M365 tenants
        /// </summary>
        internal const string M365TenantCredentialManager = "O365TenantCredentialManager";
        /// <summary>
        /// Represents the names of all credential managers.
        /// </summary>
        public static readonly List<string> All = new()
        {
            DomainCredentialManager,
            ExternalDbCredentialManager,
            MailSettingsCredentialManager,
            RunScriptAsCredentialManager,
            M365TenantCredentialManager
        };
    }
}
