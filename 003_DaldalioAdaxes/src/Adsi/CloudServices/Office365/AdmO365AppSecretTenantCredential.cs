using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents credentials suitable for registration of Office 365 tenants in Adaxes using App ID and secret
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmO365AppSecretTenantCredential")]
    [Guid("C1CCACC3-F102-4F00-992A-E505149AC597")]
    public class AdmO365AppSecretTenantCredential : AdmO365TenantCredential, IAdmO365AppSecretTenantCredential
    {
        /// <summary>
        /// Identifies the registered application; nothing here checks it for null or format, so
        /// validation is left to whoever consumes the credential.
        /// </summary>
        private string appId;
        private string tenantId;
        private string appDisplayName;

        /// <summary>
        /// Kept apart from the constructor and properties so it can only be written through
        /// SetSecret and read through the internal GetSecret.
        /// </summary>
        private string secret;


        /// <summary>
        /// Constructor for AdmO365AppSecretTenantCredential
        /// </summary>
        public AdmO365AppSecretTenantCredential()
        {
        }

        /// <summary>
        /// Constructor for AdmO365AppSecretTenantCredential
        /// </summary>
        /// <param name="appId"><see cref="AppId"/></param>
        /// <param name="tenantId"><see cref="TenantId"/></param>
        /// <param name="appDisplayName"><see cref="AppDisplayName"/></param>
        public AdmO365AppSecretTenantCredential(string appId, string tenantId, string appDisplayName)
        {
            // The secret is not taken here; until SetSecret is called GetSecret returns null.
            this.appId = appId;
            this.tenantId = tenantId;
            this.appDisplayName = appDisplayName;
        }


        #region IAdmO365AppSecretTenantCredential Members


        /// <summary>
        /// The App ID of an application registered in the Azure portal
        /// </summary>
        public string AppId
        {
            get
            {
                return appId;
            }
            set
            {
                appId = value;
            }
        }

        /// <summary>
        /// Tenant ID
        /// </summary>
        public string TenantId
        {
            get
            {
                return tenantId;
            }
            set
            {
                tenantId = value;
            }
        }

        /// <summary>
        /// Display name of the registered app
        /// </summary>
        public string AppDisplayName
        {
            get
            {
                return appDisplayName;
            }
        }

        /// <summary>
        /// Setter for the secret
        /// </summary>
        /// <param name="valueArg">Value to set</param>
        public void SetSecret(string valueArg)
        {
            // Null is rejected, but an empty string is accepted and stored as is.
            if (valueArg == null)
            {
                throw new ArgumentNullException("valueArg");
            }

            secret = valueArg;
        }


        #endregion


        /// <summary>
        /// Credential type
        /// </summary>
        public override ADM_O365TENANT_CREDTYPE_ENUM CredentialType
        {
            get
            {
                // Consumers branch on this value to tell this credential from the username and
                // password one, so each subclass must return its own constant.
                return ADM_O365TENANT_CREDTYPE_ENUM.ADM_O365TENANT_CREDTYPE_APPSECRET;
            }
        }


        /// <summary>
        /// Getter for the secret
        /// </summary>
        /// <returns>Secret or null if nothing was set before</returns>
        internal string GetSecret()
        {
            // Internal only, so the secret is never exposed through the COM-visible interface.
            return secret;
        }
    }
}
