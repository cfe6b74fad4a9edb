/*
 * A COM-visible, serializable, mutable holder for a tenant credential and a national cloud choice.
 * It does no validation, so the credential may stay null.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [ComVisible(true)]
    [ProgId("Adaxes.AdmM365TenantRegistrationParams")]
    [Guid("F5334DBE-85BA-4CF3-A3F7-98C14D9CDC76")]
    [Serializable]
    public class AdmM365TenantRegistrationParams : IAdmM365TenantRegistrationParams
    {
        /// <summary>
        /// Stored as the interface and by reference, with no copy, so later changes to the
        /// credential object show up through this holder.
        /// </summary>
        private IAdmM365TenantCredential credential;
        private ADM_M365NATIONALCLOUD_ENUM nationalCloud;

        /// <summary>
        /// Leaves the credential null and the national cloud at the enum's default (zero) value.
        /// </summary>
        public AdmM365TenantRegistrationParams()
        { }

        public AdmM365TenantRegistrationParams(IAdmM365TenantCredential credential, ADM_M365NATIONALCLOUD_ENUM nationalCloud)
        {
            this.credential = credential;
            this.nationalCloud = nationalCloud;
        }

        public IAdmM365TenantCredential Credential
        {
            get
            {
                return this.credential;
            }

            set
            {
                this.credential = value;
            }
        }

        public ADM_M365NATIONALCLOUD_ENUM NationalCloud
        {
            get
            {
                return this.nationalCloud;
            }

            set
            {
                this.nationalCloud = value;
            }
        }
    }
}
