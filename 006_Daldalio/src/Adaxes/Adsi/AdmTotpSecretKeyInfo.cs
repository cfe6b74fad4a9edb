/*
 * Carries a TOTP secret key and the user's principal name, together with a provisioning URL for
 * authenticator apps.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using OtpNet;

namespace Daldalio.Adaxes.Adsi
{
    [Serializable]
    public class AdmTotpSecretKeyInfo : IAdmTotpSecretKeyInfo
    {
        private string secretKey;
        private string userPrincipalName;
        private string companyName;
        private string barcodeUrl;

        /// <summary>
        /// The URL is built once here with a 30-second period, SHA-1 and 6-digit codes, and is
        /// never rebuilt, because the fields are only read afterwards.
        /// </summary>
        public AdmTotpSecretKeyInfo(string secretKey, string userPrincipalName, string companyName)
        {
            this.secretKey = secretKey;
            this.userPrincipalName = userPrincipalName;
            this.companyName = companyName;
            barcodeUrl = TotpKeyUrlBuilder.BuildTotpUrl(this.secretKey, this.companyName, this.userPrincipalName, 30, OtpHashMode.Sha1, 6);
        }
            
        public string SecretKey
        {
            get
            {
                return secretKey;
            }
        }

        public string Username
        {
            get
            {
                return userPrincipalName;
            }
        }

        public string BarcodeUrl
        {
            get
            {
                return barcodeUrl;
            }
        }
    }
}
