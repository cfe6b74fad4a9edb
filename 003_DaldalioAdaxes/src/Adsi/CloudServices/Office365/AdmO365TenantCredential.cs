/*
 * Abstract base for tenant credentials; each subclass reports its fixed kind through
 * CredentialType.
 */
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using System;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    [Serializable]
    public abstract class AdmO365TenantCredential : IAdmO365TenantCredential
    {
        public abstract ADM_O365TENANT_CREDTYPE_ENUM CredentialType
        {
            get;
        }
    }
}
