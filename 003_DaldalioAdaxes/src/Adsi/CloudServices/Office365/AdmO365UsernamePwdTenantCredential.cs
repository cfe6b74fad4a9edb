using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents credentials suitable for registration of Office 365 tenants in Adaxes using an account's username and password
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmO365UsernamePwdTenantCredential")]
    [Guid("5E67A6E5-9D14-46F4-B3BE-6BA9CE7B841C")]
    public class AdmO365UsernamePwdTenantCredential : AdmO365TenantCredential, IAdmO365UsernamePwdTenantCredential
    {
        private string username;
        /// <summary>
        /// Only writable through the constructor or SetPassword and only readable through the
        /// internal GetPassword, so it stays off the public interface.
        /// </summary>
        private string password;


        /// <summary>
        /// Constructor for AdmO365UsernamePwdTenantCredential
        /// </summary>
        public AdmO365UsernamePwdTenantCredential()
        {
        }

        /// <summary>
        /// Constructor for AdmO365UsernamePwdTenantCredential
        /// </summary>
        /// <param name="username"><see cref="Username"/></param>
        /// <param name="password">Password</param>
        public AdmO365UsernamePwdTenantCredential(string username, string password)
        {
            this.username = username;
            // The constructor accepts a null password without complaint, unlike SetPassword.
            this.password = password;
        }


        #region IAdmO365UsernamePwdTenantCredential Members


        /// <summary>
        /// User account name
        /// </summary>
        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }


        /// <summary>
        /// Setter for password
        /// </summary>
        /// <param name="valueArg">Value to set (password)</param>
        public void SetPassword(string valueArg)
        {
            // Null is refused here, but an empty string is stored.
            if (valueArg == null)
            {
                throw new ArgumentNullException("valueArg");
            }

            password = valueArg;
        }


        #endregion


        /// <summary>
        /// Credential type
        /// </summary>
        public override ADM_O365TENANT_CREDTYPE_ENUM CredentialType
        {
            get
            {
                return ADM_O365TENANT_CREDTYPE_ENUM.ADM_O365TENANT_CREDTYPE_USERNAMEPWD;
            }
        }


        /// <summary>
        /// Getter for password
        /// </summary>
        /// <returns>Password string or null if nothing was set before</returns>
        internal string GetPassword()
        {
            // Returns null when neither the constructor nor SetPassword supplied a value.
            return password;
        }
    }
}
