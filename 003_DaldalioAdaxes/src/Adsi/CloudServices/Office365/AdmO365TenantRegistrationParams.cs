using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents a collection of parameters which are used for registration of Adaxes Office 365 tenants
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmO365TenantRegistrationParams")]
    [Guid("F5334DBE-85BA-4CF3-A3F7-98C14D9CDC76")]
    public class AdmO365TenantRegistrationParams : IAdmO365TenantRegistrationParams
    {
        /// <summary>
        /// May stay null when the parameterless constructor is used; nothing here requires it to be
        /// set.
        /// </summary>
        private IAdmO365TenantCredential credential;
        /// <summary>
        /// Holds the enum default until assigned, which is whatever member has the value zero.
        /// </summary>
        private ADM_O365NATIONALCLOUD_ENUM nationalCloud;


        /// <summary>
        /// Constructor for AdmO365TenantRegistrationParams
        /// </summary>
        public AdmO365TenantRegistrationParams()
        {
        }

        /// <summary>
        /// Constructor for AdmO365TenantRegistrationParams
        /// </summary>
        /// <param name="credential"><see cref="Credential"/></param>
        /// <param name="nationalCloud"><see cref="NationalCloud"/></param>
        public AdmO365TenantRegistrationParams(IAdmO365TenantCredential credential, ADM_O365NATIONALCLOUD_ENUM nationalCloud)
        {
            // Stored as given, so later changes to the same credential object show up through this
            // instance.
            this.credential = credential;
            this.nationalCloud = nationalCloud;
        }


        #region IAdmO365TenantRegistrationParams Members


        /// <summary>
        /// Represents credentials which will be used by Adaxes service during tenant registration
        /// </summary>
        public IAdmO365TenantCredential Credential
        {
            get
            {
                return credential;
            }
            set
            {
                credential = value;
            }
        }

        /// <summary>
        /// National cloud where the tenant will be registered
        /// </summary>
        public ADM_O365NATIONALCLOUD_ENUM NationalCloud
        {
            get
            {
                return nationalCloud;
            }
            set
            {
                nationalCloud = value;
            }
        }


        #endregion
    }
}
