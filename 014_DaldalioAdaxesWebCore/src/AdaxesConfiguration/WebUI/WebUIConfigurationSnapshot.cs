/*
 * Represents a checked, complete web interface configuration, built either from
 * WebUIConfigurationParameters or by copying another snapshot. The parameters constructor checks
 * the name and translations, maps a null Enabled to false and gives every missing settings group a
 * default. Right after that constructor, none of the settings getters returns null. Five groups
 * have setters that call EnsureNotReadOnly, and MakeReadOnly turns those setters off for good; the
 * other members are fixed after construction. Advanced parameters are kept as an
 * AdvancedParameters collection but serialized as a plain array.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;
    using System.Globalization;

    using Newtonsoft.Json;

    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Core.Localization;
    using Daldalio.Adaxes.Web.Core.Resources;

    public abstract class WebUIConfigurationSnapshot
    {
        private readonly string name;

        /// <summary>
        /// Passed in by the creator without checks, so it may be null; the copy constructor carries
        /// it over unchanged.
        /// </summary>
        private readonly string initialBuiltInConfigurationId;

        private readonly bool enabled;

        /// <summary>
        /// Starts false in every new instance, including copies; MakeReadOnly sets it and nothing
        /// sets it back.
        /// </summary>
        private bool isReadOnly;

        private SignInAutoLogonSettings signInAutoLogonSettings;

        private SignInBruteForceProtectionSettings signInBruteForceProtectionSettings;

        private SignInUsernameSettings signInUsernameSettings;

        private SignInPageCustomizationSettings signInPageCustomizationSettings;

        private AccessControlSettings accessControlForWebServers;

        private DesignLogoSettings designLogoSettings;

        private DesignFaviconSettings designFaviconSettings;

        private DesignColorsSettings designColorsSettings;

        private HelpSupportLinkSettings helpSupportLinkSettings;
        
        private AdvancedParameters advancedParameters;

        /// <summary>
        /// Readonly: both constructors store the value they receive as is.
        /// </summary>
        private readonly TranslationCollection translations;

        /// <summary>
        /// Builds a copy member by member from the source's public getters, keeping the same
        /// settings objects and the same AdvancedParameters object rather than rebuilding them. The
        /// copy is writable even when the source was made read-only, because isReadOnly is not
        /// carried over.
        /// </summary>
        protected WebUIConfigurationSnapshot(WebUIConfigurationSnapshot configuration)
        {
            ExceptionHelper.ThrowIfNull(configuration, "configuration");

            this.name = configuration.Name;
            this.initialBuiltInConfigurationId = configuration.InitialBuiltInConfigurationId;
            this.enabled = configuration.Enabled;
            this.translations = configuration.Translations;

            this.signInAutoLogonSettings = configuration.SignInAutoLogonSettings;
            this.signInBruteForceProtectionSettings = configuration.SignInBruteForceProtectionSettings;
            this.signInUsernameSettings = configuration.SignInUsernameSettings;
            this.signInPageCustomizationSettings = configuration.SignInPageCustomizationSettings;
            this.accessControlForWebServers = configuration.AccessControlForWebServers;
            this.designLogoSettings = configuration.DesignLogoSettings;
            this.designFaviconSettings = configuration.DesignFaviconSettings;
            this.designColorsSettings = configuration.DesignColorsSettings;
            this.helpSupportLinkSettings = configuration.HelpSupportLinkSettings;
            this.advancedParameters = configuration.AdvancedParameters;
        }

        /// <summary>
        /// Builds a snapshot from loose input. The checks run in the order parameters, name,
        /// translations, so the first failure decides which exception is thrown.
        /// </summary>
        protected WebUIConfigurationSnapshot(
            WebUIConfigurationParameters parameters,
            TranslationCollection translations,
            string initialBuiltInConfigurationId)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // A null or empty name is rejected with an ArgumentException naming the parameters
            // argument; its message is the localized field-empty text formatted with Name.
            if (String.IsNullOrEmpty(parameters.Name))
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.CurrentCulture, Strings.ErrorFieldCannotBeEmpty, "Name"),
                    "parameters");
            }

            if (translations == null)
            {
                throw new ArgumentNullException("translations");
            }

            this.name = parameters.Name;
            this.initialBuiltInConfigurationId = initialBuiltInConfigurationId;
            // A null Enabled counts as false, so a configuration is disabled unless it is
            // explicitly turned on.
            this.enabled = parameters.Enabled == null ? false : (bool)parameters.Enabled;
            this.translations = translations;

            if (parameters.SignInAutoLogonSettings != null)
            {
                this.signInAutoLogonSettings = parameters.SignInAutoLogonSettings;
            }
            else
            {
                // The NONE constructor also supplies TOTP settings that are off with the ANY
                // application, and leaves the configuration name and SAML settings null.
                this.signInAutoLogonSettings = new SignInAutoLogonSettings(ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_NONE);
            }

            if (parameters.SignInBruteForceProtectionSettings != null)
            {
                this.signInBruteForceProtectionSettings = parameters.SignInBruteForceProtectionSettings;
            }
            else
            {
                // A default captcha object is needed here because
                // SignInBruteForceProtectionSettings throws on a null one.
                var captchaSettings = CaptchaSettings.CreateDefault();

                // All protection is off: every flag is false, every attempt count and the warning
                // limit are 0, and there is no question text or answer.
                this.signInBruteForceProtectionSettings = new SignInBruteForceProtectionSettings(
                    false, false, 0, false, 0, false, 0, null, null, false, 0,
                    captchaSettings);
            }

            if (parameters.SignInUsernameSettings != null)
            {
                this.signInUsernameSettings = parameters.SignInUsernameSettings;
            }
            else
            {
                // Passing null for the username properties is fine, because that constructor turns
                // null into an empty collection.
                this.signInUsernameSettings = new SignInUsernameSettings(
                    false, null, null, false, null, false);
            }

            if (parameters.SignInPageCustomizationSettings != null)
            {
                this.signInPageCustomizationSettings = parameters.SignInPageCustomizationSettings;
            }
            else
            {
                // HTML customization is off with no fragments, but the last two arguments turn
                // help and support links and language selection on.
                this.signInPageCustomizationSettings = new SignInPageCustomizationSettings(
                    false, null, false, null, true, true);
            }

            if (parameters.AccessControlForWebServers != null)
            {
                this.accessControlForWebServers = parameters.AccessControlForWebServers;
            }
            else
            {
                // Defaults to the ALL access control type with both other values null.
                this.accessControlForWebServers = new AccessControlSettings(
                    ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROLTYPE_ALL, null, null);
            }

            if (parameters.DesignLogoSettings != null)
            {
                this.designLogoSettings = parameters.DesignLogoSettings;
            }
            else
            {
                this.designLogoSettings = new DesignLogoSettings(false, null);
            }

            if (parameters.DesignFaviconSettings != null)
            {
                this.designFaviconSettings = parameters.DesignFaviconSettings;
            }
            else
            {
                this.designFaviconSettings = new DesignFaviconSettings(null);
            }

            if (parameters.DesignColorsSettings != null)
            {
                this.designColorsSettings = parameters.DesignColorsSettings;
            }
            else
            {
                this.designColorsSettings = new DesignColorsSettings(0, 0, 0, 0, 0, 0, 0, 0);
            }

            if (parameters.HelpSupportLinkSettings != null)
            {
                this.helpSupportLinkSettings = parameters.HelpSupportLinkSettings;
            }
            else
            {
                // Both link elements are built with the same values: false, three nulls and false.
                this.helpSupportLinkSettings = new HelpSupportLinkSettings(
                    new LinkElementSettings(false, null, null, null, false),
                    new LinkElementSettings(false, null, null, null, false));
            }

            // Unlike the groups above, this collection is always built anew rather than reused,
            // and a null array becomes an empty collection.
            this.advancedParameters = new AdvancedParameters(parameters.AdvancedParameters ?? Array.Empty<AdvancedParameter>());
        }

        public abstract WebUIConfigurationType ConfigurationType { get; }

        public abstract string DisplayName { get; }

        public string Name
        {
            get { return name; }
        }

        public string InitialBuiltInConfigurationId
        {
            get { return initialBuiltInConfigurationId; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// Settable until MakeReadOnly runs; the setter has no null check, so assigning null
        /// replaces the constructor's default.
        /// </summary>
        public SignInAutoLogonSettings SignInAutoLogonSettings
        {
            get { return signInAutoLogonSettings; }
            set
            {
                EnsureNotReadOnly();

                signInAutoLogonSettings = value;
            }
        }

        public SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
        {
            get
            {
                return signInBruteForceProtectionSettings;
            }
            set
            {
                EnsureNotReadOnly();

                signInBruteForceProtectionSettings = value;
            }
        }

        public SignInUsernameSettings SignInUsernameSettings
        {
            get { return signInUsernameSettings; }
            set
            {
                EnsureNotReadOnly();

                signInUsernameSettings = value;
            }
        }

        public SignInPageCustomizationSettings SignInPageCustomizationSettings
        {
            get { return signInPageCustomizationSettings; }
            set
            {
                EnsureNotReadOnly();

                signInPageCustomizationSettings = value;
            }
        }

        /// <summary>
        /// Access control and the three design groups have no setter, so they keep the
        /// constructor's values for the instance's whole life.
        /// </summary>
        public AccessControlSettings AccessControlForWebServers
        {
            get { return accessControlForWebServers; }
        }

        public DesignLogoSettings DesignLogoSettings
        {
            get { return designLogoSettings; }
        }

        public DesignFaviconSettings DesignFaviconSettings
        {
            get { return designFaviconSettings; }
        }

        public DesignColorsSettings DesignColorsSettings
        {
            get { return designColorsSettings; }
        }

        public HelpSupportLinkSettings HelpSupportLinkSettings
        {
            get { return helpSupportLinkSettings; }
            set
            {
                EnsureNotReadOnly();

                helpSupportLinkSettings = value;
            }
        }

        /// <summary>
        /// Excluded from JSON; the array property below is serialized in its place.
        /// </summary>
        [JsonIgnore]
        public AdvancedParameters AdvancedParameters
        {
            get
            {
                return this.advancedParameters;
            }
        }

        /// <summary>
        /// Serialized under the name advancedParameters and rebuilt on each read from the
        /// collection's GetAllParameters.
        /// </summary>
        [JsonProperty("advancedParameters")]
        public AdvancedParameter[] AdvancedParametersArray
        {
            get { return this.advancedParameters.GetAllParameters(); }
        }

        public TranslationCollection Translations
        {
            get { return translations; }
        }

        /// <summary>
        /// One-way switch: after this call every guarded setter throws. Because the method is
        /// virtual, an override that skips the base call leaves the instance writable.
        /// </summary>
        public virtual void MakeReadOnly()
        {
            isReadOnly = true;
        }

        /// <summary>
        /// Called first by each setter; once MakeReadOnly has run, it throws
        /// InvalidOperationException with a localized message, leaving the field unchanged.
        /// </summary>
        protected void EnsureNotReadOnly()
        {
            if (isReadOnly)
            {
                throw new InvalidOperationException(Strings.ErrorInstanceCannotBeModified);
            }
        }
    }
}
