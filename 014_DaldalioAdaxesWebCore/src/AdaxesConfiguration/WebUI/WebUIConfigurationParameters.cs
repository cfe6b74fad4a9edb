/*
 * Defines the editable input for a web interface configuration: a name, an optional enabled flag,
 * and groups of sign-in, access-control, design, help-link, translation and advanced settings.
 * Every member is a plain get and set with no checks, so any of them may be null. Concrete
 * subclasses report their kind through ConfigurationType. That property name is the one
 * WebUIConfigurationParametersJsonConverter passes to its base converter, which maps each type
 * value to a subclass. WebUIConfigurationSnapshot validates this input, replaces null groups with
 * defaults and turns a null Enabled into false.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using Newtonsoft.Json;

    using Daldalio.Adaxes.Web.Core.Localization;

    public abstract class WebUIConfigurationParameters
    {
        private string name;

        /// <summary>
        /// Null means not given; WebUIConfigurationSnapshot treats it as false.
        /// </summary>
        private bool? enabled;

        private SignInAutoLogonSettings signInAutoLogonSettings;

        private SignInBruteForceProtectionSettings signInBruteForceProtectionSettings;

        private SignInUsernameSettings signInUsernameSettings;

        private SignInPageCustomizationSettings signInPageCustomizationSettings;

        private AccessControlSettings accessControlForWebServers;

        private DesignLogoSettings designLogoSettings;

        private DesignFaviconSettings designFaviconSettings;

        private DesignColorsSettings designColorsSettings;

        private HelpSupportLinkSettings helpSupportLinkSettings;

        private TranslationOverrides[] translations;

        private AdvancedParameter[] advancedParameters;

        /// <summary>
        /// Protected, so only subclasses, such as the two classes the JSON converter maps to, can
        /// be created.
        /// </summary>
        protected WebUIConfigurationParameters()
        {
        }

        public abstract WebUIConfigurationType ConfigurationType { get; }

        /// <summary>
        /// Virtual, so a subclass may override how the name is stored or returned; the snapshot
        /// constructor rejects a null or empty name.
        /// </summary>
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool? Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public SignInAutoLogonSettings SignInAutoLogonSettings
        {
            get { return signInAutoLogonSettings; }
            set { signInAutoLogonSettings = value; }
        }

        public SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
        {
            get { return signInBruteForceProtectionSettings; }
            set { signInBruteForceProtectionSettings = value; }
        }

        public SignInUsernameSettings SignInUsernameSettings
        {
            get { return signInUsernameSettings; }
            set { signInUsernameSettings = value; }
        }

        public SignInPageCustomizationSettings SignInPageCustomizationSettings
        {
            get { return signInPageCustomizationSettings; }
            set { signInPageCustomizationSettings = value; }
        }

        public AccessControlSettings AccessControlForWebServers
        {
            get { return accessControlForWebServers; }
            set { accessControlForWebServers = value; }
        }

        public DesignLogoSettings DesignLogoSettings
        {
            get { return designLogoSettings; }
            set { designLogoSettings = value; }
        }

        public DesignFaviconSettings DesignFaviconSettings
        {
            get { return designFaviconSettings; }
            set { designFaviconSettings = value; }
        }

        public DesignColorsSettings DesignColorsSettings
        {
            get { return designColorsSettings; }
            set { designColorsSettings = value; }
        }

        public HelpSupportLinkSettings HelpSupportLinkSettings
        {
            get { return helpSupportLinkSettings; }
            set { helpSupportLinkSettings = value; }
        }

        /// <summary>
        /// Stored as a plain array; the snapshot wraps it in an AdvancedParameters collection and
        /// uses an empty array when this is null.
        /// </summary>
        public AdvancedParameter[] AdvancedParameters
        {
            get { return advancedParameters; }
            set { advancedParameters = value; }
        }

        /// <summary>
        /// Unlike the other groups, the snapshot constructor does not read this array; it takes its
        /// translations as a separate argument.
        /// </summary>
        public TranslationOverrides[] Translations
        {
            get { return translations; }
            set { translations = value; }
        }
    }
}
