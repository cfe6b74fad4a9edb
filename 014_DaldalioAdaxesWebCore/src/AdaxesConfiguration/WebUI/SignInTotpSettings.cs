/*
 * Holds the TOTP option for sign-in: an on/off flag and an enrollment application value, both
 * fixed at construction.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    using Newtonsoft.Json;

    using Daldalio.Adaxes.Interop.Adsi;

    [Serializable]
    public class SignInTotpSettings
    {
        private readonly bool enabled;

        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;

        /// <summary>
        /// The default used by SignInAutoLogonSettings for its non-TOTP constructors: TOTP off with
        /// the ANY application value.
        /// </summary>
        public SignInTotpSettings()
            : this(false, ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_ANY)
        {
        }

        [JsonConstructor]
        public SignInTotpSettings(bool enabled, ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication)
        {
            this.enabled = enabled;
            this.totpApplication = totpApplication;
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
        {
            get { return totpApplication; }
        }
    }
}
