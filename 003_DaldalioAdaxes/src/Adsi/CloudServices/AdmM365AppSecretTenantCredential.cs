/*
 * Holds an application-secret credential for a Microsoft 365 tenant: the application and tenant
 * identifiers, a display name and the secret. It reports its credential type as the app-secret
 * value. The secret can be written only through the public SetSecret and read back only through
 * the assembly-internal GetSecret.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [Serializable]
    [ComVisible(true)]
    [Guid("C1CCACC3-F102-4F00-992A-E505149AC597")]
    [ProgId("Adaxes.AdmM365AppSecretTenantCredential")]
    public class AdmM365AppSecretTenantCredential : AdmM365TenantCredential, IAdmM365AppSecretTenantCredential
    {
        public AdmM365AppSecretTenantCredential() : base()
        {
        }

        public AdmM365AppSecretTenantCredential(string appId, string tenantId, string appDisplayName) : base ()
        {
            this.appId = appId;
            this.tenantId = tenantId;
            this.appDisplayName = appDisplayName;
        }

        // IAdmM365AppSecretTenantCredential members

        public string AppId
        {
            get => appId;
            set => appId = value;
        }

        public string TenantId
        {
            get => tenantId;
            set => tenantId = value;
        }

        /// <summary>
        /// Read-only: only the three-argument constructor assigns it, so the parameterless
        /// constructor leaves it null.
        /// </summary>
        public string AppDisplayName => appDisplayName;

        public void SetSecret(string valueArg)
        {
            // A null argument throws before assignment, so any previously stored secret stays
            // unchanged.
            secret = valueArg ?? throw new System.ArgumentNullException(nameof(valueArg));
        }

        public override ADM_M365TENANT_CREDTYPE_ENUM CredentialType =>
            ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_APPSECRET;

        // internal members

        internal string GetSecret()
        {
            return secret;
        }

        // private members

        string appId;
        string tenantId;
        string appDisplayName;
        string secret;
    }
}
