/*
 * Holds the fixed auto-logon choice for a sign-in configuration: a logon type plus a configuration
 * name, SAML settings or TOTP settings. Each shorter constructor fixes the logon type, fills the
 * members it does not take, and delegates to the four-argument constructor. Json.NET also uses
 * that four-argument constructor to rebuild the object from JSON. Only the TOTP constructor
 * accepts custom TOTP settings; the other three supply a new SignInTotpSettings, which is off with
 * the ANY application.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    using Newtonsoft.Json;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

    [Serializable]
    public class SignInAutoLogonSettings
    {
        private readonly ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType;

        private readonly string configurationName;

        private readonly SignInSamlSettings samlSettings;

        private readonly SignInTotpSettings totpSettings;

        /// <summary>
        /// Leaves the configuration name and SAML settings null whatever logon type is passed; only
        /// TotpSettings gets a default object.
        /// </summary>
        public SignInAutoLogonSettings(ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType)
            : this(logonType, null, null, new SignInTotpSettings())
        {
        }

        public SignInAutoLogonSettings(SignInSamlSettings samlSettings)
            : this(ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML, null, samlSettings, new SignInTotpSettings())
        {
        }

        /// <summary>
        /// Sets the SAML logon type but stores only the name, so SamlSettings is null for objects
        /// built this way.
        /// </summary>
        public SignInAutoLogonSettings(string configurationName)
            : this(ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML, configurationName, null, new SignInTotpSettings())
        {
        }

        public SignInAutoLogonSettings(SignInTotpSettings totpSettings)
            : this(ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_NONE, null, null, totpSettings)
        {
        }

        [JsonConstructor]
        public SignInAutoLogonSettings(ADM_WEBUI_AUTOLOGONTYPE_ENUM logonType, string configurationName, SignInSamlSettings samlSettings, SignInTotpSettings totpSettings)
        {
            this.logonType = logonType;
            this.configurationName = configurationName;
            this.samlSettings = samlSettings;
            this.totpSettings = totpSettings;
        }

        public ADM_WEBUI_AUTOLOGONTYPE_ENUM LogonType
        {
            get { return logonType; }
        }

        public string ConfigurationName
        {
            get { return configurationName; }
        }

        public SignInSamlSettings SamlSettings
        {
            get { return samlSettings; }
        }

        public SignInTotpSettings TotpSettings
        {
            get { return totpSettings; }
        }
    }
}
