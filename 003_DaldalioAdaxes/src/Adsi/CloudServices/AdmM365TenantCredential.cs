/*
 * A serializable abstract base for Microsoft 365 tenant credentials; each concrete subclass must
 * report its kind through CredentialType.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [Serializable]
    public abstract class AdmM365TenantCredential : IAdmM365TenantCredential
    {
        #region IAdmM365TenantCredential members

        public abstract ADM_M365TENANT_CREDTYPE_ENUM CredentialType { get; }

        #endregion
    }
}
