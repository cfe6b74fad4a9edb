/*
 * A COM-visible Microsoft 365 tenant credential made of a username and a password. Outside code
 * can set the password but not read it back; only this assembly can, through the internal
 * GetPassword.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [ComVisible(true)]
    [ProgId("Adaxes.AdmM365UsernamePwdTenantCredential")]
    [Guid("5E67A6E5-9D14-46F4-B3BE-6BA9CE7B841C")]
    [Serializable]
    public class AdmM365UsernamePwdTenantCredential : AdmM365TenantCredential, IAdmM365UsernamePwdTenantCredential
    {
        private string username;
        private string password;

        public AdmM365UsernamePwdTenantCredential()
        { }

        /// <summary>
        /// Neither argument is checked here, so both values may be null; SetPassword, by contrast,
        /// rejects null.
        /// </summary>
        public AdmM365UsernamePwdTenantCredential(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        #region IAdmM365UsernamePwdTenantCredential members

        public string Username
        {
            get
            {
                return this.username;
            }

            set
            {
                this.username = value;
            }
        }

        /// <summary>
        /// Null is rejected, but an empty string is accepted and stored.
        /// </summary>
        public void SetPassword(string valueArg)
        {
            if (valueArg == null)
            {
                throw new ArgumentNullException("valueArg");
            }

            this.password = valueArg;
        }

        /// <summary>
        /// Always reports the username/password kind, which lets consumers tell credential kinds
        /// apart through the base type.
        /// </summary>
        public override ADM_M365TENANT_CREDTYPE_ENUM CredentialType => ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD;

        #endregion

        internal string GetPassword()
        {
            return this.password;
        }
    }
}
