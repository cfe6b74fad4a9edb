/*
 * Converts a web interface configuration held in a directory object, reached through AdmTop as
 * IAdmWebUIConfiguration, to and from plain settings objects collected in a
 * WebUIConfigurationParameters holder. Reading starts with a holder from the derived class, fills
 * the name and enabled flag, lets each configuration converter add its part, and then builds the
 * sign-in, access control, design, help link and advanced parameter groups with the Create
 * helpers. Writing goes the other way: every group whose holder property is null is left alone,
 * and every other group is fetched as a sub-object from the configuration, edited and assigned
 * back. Translations are merged per language and per key in both directions, BuildTranslations
 * layering stored ones over the embedded ones from the provider. IsResourceItemUsedByConfiguration
 * is the single filter deciding which resource keys take part, and derived classes can narrow it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Search;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.Search;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Provides access to a configuration object.
    /// </summary>
    public abstract class AdmWebUIConfigurationWrapper : AdmTopWrapper, IAdmWebUIConfigurationWrapper
    {
        /// <summary>
        /// Source of the built-in translations that BuildTranslations uses as the base layer; set
        /// once in the constructor and never null afterwards.
        /// </summary>
        private IEmbeddedTranslationProvider embeddedTranslationProvider;
        /// <summary>
        /// Enumerated anew on every read and every write, in the sequence's own order, so a lazily
        /// built sequence is re-evaluated each time; each converter moves its own part of the
        /// settings between the holder and the configuration object.
        /// </summary>
        private IEnumerable<IConfigurationConverter> configurationConverters;

        /// <summary>
        /// Initializes a new instance of the AdmWebUIConfigurationWrapper class.
        /// </summary>
        /// <param name="admTop">The AD object associated with the member of the hierarchy of AD objects in Adaxes.</param>
        /// <param name="context">Wrapper's context.</param>
        /// <param name="embeddedTranslationProvider">The embedded translation provider.</param>
        /// <param name="configurationConverters">The configuration converters.</param>
        /// <exception cref="ArgumentNullException">embeddedTranslationProvider or configurationConverters is null.</exception>
        protected AdmWebUIConfigurationWrapper(
            IAdmTop admTop, 
            AdmTopWrapperContext context, 
            IEmbeddedTranslationProvider embeddedTranslationProvider,
            IEnumerable<IConfigurationConverter> configurationConverters)
            : base(admTop, context)
        {
            // These checks run only after the base constructor has already accepted admTop and
            // context, so a null argument here fails after base initialization.
            if (embeddedTranslationProvider == null)
            {
                throw new ArgumentNullException("embeddedTranslationProvider");
            }

            if (configurationConverters == null)
            {
                throw new ArgumentNullException("configurationConverters");
            }

            this.embeddedTranslationProvider = embeddedTranslationProvider;
            this.configurationConverters = configurationConverters;
        }

        #region Abstract members

        /// <summary>
        /// Returns WebUIConfigurationType corresponding to this object.
        /// </summary>
        public abstract WebUIConfigurationType ConfigurationType { get; }

        /// <summary>
        /// Creates configuration parameters holder.
        /// </summary>
        /// <returns>Configuration parameters holder.</returns>
        protected abstract WebUIConfigurationParameters CreateConfigurationParametersHolder();

        #endregion

        #region Public members

        /// <summary>
        /// Gets the name of the configuration.
        /// </summary>
        public string ConfigurationName
        {
            get
            {
                // IADs.Name gives the relative name of the object, and Rdn keeps only its value
                // part, so the naming attribute prefix does not appear in the configuration name.
                return new Rdn(((IADs)this.AdmTop).Name).Value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the configuration is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                // No value is cached in the wrapper: each get and each set goes straight to the
                // wrapped configuration object.
                return ((IAdmWebUIConfiguration)this.AdmTop).Enabled;
            }
            set
            {
                ((IAdmWebUIConfiguration)this.AdmTop).Enabled = value;
            }
        }

        /// <summary>
        /// Gets the access control settings for web servers.
        /// </summary>
        public AccessControlSettings AccessControlForWebServers
        {
            get
            {
                // Every call builds a new settings object from the current state of the
                // configuration, converting the allowed and denied references through the
                // context's AdsiConvert.
                return this.CreateAccessControlSettings(((IAdmWebUIConfiguration)this.AdmTop).AccessControlForWebServers);
            }
        }

        /// <summary>
        /// Gets the sign in username settings.
        /// </summary>
        public SignInUsernameSettings SignInUsernameSettings
        {
            get
            {
                // A new SignInUsernameSettings is built on each call; edits to it reach the
                // configuration only through WriteConfigurationParameters.
                return this.CreateSignInUsernameSettings(((IAdmWebUIConfiguration)this.AdmTop).SignInUsernameSettings);
            }
        }

        /// <summary>
        /// Gets the sign in auto logon settings.
        /// </summary>
        public SignInAutoLogonSettings SignInAutoLogonSettings
        {
            get
            {
                // The result depends on which auto logon interfaces the stored object supports;
                // see CreateSignInAutoLogonSettings for how the logon type is chosen.
                return this.CreateSignInAutoLogonSettings(((IAdmWebUIConfiguration)this.AdmTop).SignInAutoLogonSettings);
            }
        }

        /// <summary>
        /// Gets the sign in brute force protection settings.
        /// </summary>
        public SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
        {
            get
            {
                // Includes the captcha settings, which are read from the nested captcha sub-object
                // of the brute force settings.
                return this.CreateBruteForceProtectionSettings(((IAdmWebUIConfiguration)this.AdmTop).SignInBruteForceProtectionSettings);
            }
        }

        /// <summary>
        /// Gets the sign in page customization settings.
        /// </summary>
        public SignInPageCustomizationSettings SignInPageCustomizationSettings
        {
            get
            {
                // Built fresh on each call, like the other settings getters, so two calls return
                // two separate objects.
                return this.CreateSignInPageCustomizationSettings(((IAdmWebUIConfiguration)this.AdmTop).SignInPageCustomizationSettings);
            }
        }

        /// <summary>
        /// Returns the update sequence number of the configuration object.
        /// </summary>
        /// <returns>The update sequence number.</returns>
        public long GetUsnNumber()
        {
            // Only COM errors are translated here; any other exception from the cast or the
            // conversion propagates unchanged.
            try
            {
                // uSNChanged is the directory attribute holding the object's update sequence
                // number, returned by Get as an IADsLargeInteger and turned into a long by
                // AdsLargeInteger.ToInt64; comparing two readings shows whether the object changed
                // between them.
                return AdsLargeInteger.ToInt64((IADsLargeInteger)((IADs)this.AdmTop).Get("uSNChanged"));
            }
            catch (COMException e)
            {
                // The COMException is replaced by whatever NormalizeException returns, so callers
                // see the context's normalized exception rather than the raw COM error.
                throw this.Context.AdsiConvert.NormalizeException(e);
            }
        }

        /// <summary>
        /// Builds the translations by merging embedded translations with the configured ones.
        /// </summary>
        /// <returns>TranslationCollection.</returns>
        public TranslationCollection BuildTranslations()
        {
            // Embedded translations are fetched first and form the base that stored translations
            // are layered over.
            TranslationCollection embeddedTranslations = this.embeddedTranslationProvider.GetEmbeddedTranslations();
            // ReadConfigurationTranslations already turns a COMException into an empty array, but
            // GetTranslations itself may still hand back null, which the next check replaces with
            // an empty array so MergeTranslations can iterate it.
            IAdmWebUITranslation[] configurationTranslations = this.ReadConfigurationTranslations();
            if (configurationTranslations == null)
            {
                configurationTranslations = new IAdmWebUITranslation[0];
            }

            // With no stored translations the result holds only the embedded translations, each
            // filtered by IsResourceItemUsedByConfiguration.
            return this.MergeTranslations(embeddedTranslations, configurationTranslations);
        }

        #endregion

        #region Internal

        #region Read configuration parameters

        /// <summary>
        /// Reads configuration parameters from the AD object associated with this instance.
        /// </summary>
        /// <returns>Configuration parameters holder.</returns>
        protected virtual WebUIConfigurationParameters ReadConfigurationParameters()
        {
            // The cast throws InvalidCastException if AdmTop does not implement
            // IAdmWebUIConfiguration.
            IAdmWebUIConfiguration admConfiguration = (IAdmWebUIConfiguration)this.AdmTop;

            // The derived class picks the concrete holder type, so converters and overrides can
            // fill members specific to that configuration type.
            WebUIConfigurationParameters parameters = CreateConfigurationParametersHolder();
            // Name and Enabled are set before the converters run, so a converter can read them or
            // replace them.
            parameters.Name = this.ConfigurationName;
            parameters.Enabled = this.Enabled;

            // Converters run before the fixed groups below, so if a converter sets one of those
            // group properties, the assignment that follows overwrites it.
            foreach (IConfigurationConverter converter in this.configurationConverters)
            {
                converter.ConvertFromAdmConfiguration(admConfiguration, parameters);
            }

            // Each group is a new object built from the current sub-object of the configuration.
            parameters.SignInAutoLogonSettings = CreateSignInAutoLogonSettings(admConfiguration.SignInAutoLogonSettings);
            parameters.SignInBruteForceProtectionSettings = CreateBruteForceProtectionSettings(admConfiguration.SignInBruteForceProtectionSettings);
            parameters.SignInUsernameSettings = CreateSignInUsernameSettings(admConfiguration.SignInUsernameSettings);
            parameters.SignInPageCustomizationSettings = CreateSignInPageCustomizationSettings(admConfiguration.SignInPageCustomizationSettings);

            IAdmWebUIAccessControlSettings admAccessControlSettings = admConfiguration.AccessControlForWebServers;
            // Directory references in both lists are converted one by one through the context's
            // AdsiConvert; a null list stays null.
            parameters.AccessControlForWebServers = this.CreateAccessControlSettings(admAccessControlSettings);

            parameters.DesignLogoSettings = CreateDesignLogoSettings(admConfiguration.DesignLogoSettings);
            parameters.DesignFaviconSettings = CreateDesignFaviconSettings(admConfiguration.DesignFaviconSettings);

            // Colors are copied field by field here rather than through a Create helper; the same
            // eight colors are written back by WriteDesignColorsSettings.
            IAdmWebUIDesignColorsSettings admColors = admConfiguration.DesignColorsSettings;
            parameters.DesignColorsSettings = new DesignColorsSettings(
                admColors.Accent1Color,
                admColors.Accent2Color,
                admColors.ActionButtonsColor,
                admColors.PanesBackgroundColor,
                admColors.PanesBorderColor,
                admColors.SelectedItemBackgroundColor,
                admColors.SelectedItemBorderColor,
                admColors.ErrorsAndAlertsColor);

            parameters.HelpSupportLinkSettings = CreateHelpSupportLinkSettings(admConfiguration.HelpSupportLinkSettings);
            // Only the fixed set of names listed in CreateAdvancedParameters is read, so other
            // advanced parameters stored on the object never appear in the holder.
            parameters.AdvancedParameters = CreateAdvancedParameters(admConfiguration.AdvancedParameters);

            // The holder is fully populated at this point; nothing here commits or reloads the
            // configuration object.
            return parameters;
        }

        #endregion // Read configuration parameters

        #region Write configuration parameters

        /// <summary>
        /// Writes configuration parameters to the AD object associated with this instance.
        /// Does not refresh the cache.
        /// </summary>
        /// <param name="parameters">Configuration parameters holder where the parameters are written from.</param>
        protected void WriteConfigurationParameters(WebUIConfigurationParameters parameters)
        {
            // The holder is required, though every group inside it may be null and is then
            // skipped.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Same cast as the read path; a wrong object type fails here before anything is
            // written.
            IAdmWebUIConfiguration admConfiguration = (IAdmWebUIConfiguration)this.AdmTop;

            // Web Application Settings.
            if (parameters.Enabled.HasValue)
            {
                // Enabled is nullable on the holder: null leaves the stored flag unchanged, while
                // the read path always fills it.
                admConfiguration.Enabled = parameters.Enabled.Value;
            }

            // Converters write their part before the fixed groups, in the order the sequence
            // yields them.
            foreach (IConfigurationConverter converter in this.configurationConverters)
            {
                converter.ConvertToAdmConfiguration(parameters, admConfiguration);
            }

            // Each of these writers returns at once when its group in the holder is null, so a
            // partly filled holder updates only the groups it carries.
            WriteSignInAutoLogonSettings(admConfiguration, parameters);
            WriteSignInBruteForceProtectionSettings(admConfiguration, parameters);
            WriteSignInUsernameSettings(admConfiguration, parameters);
            WriteSignInPageCustomizationSettings(admConfiguration, parameters);
            WriteAccessControlForWebServers(admConfiguration, parameters);
            WriteDesignLogoSettings(admConfiguration, parameters);
            WriteDesignFaviconSettings(admConfiguration, parameters);
            WriteDesignColorsSettings(admConfiguration, parameters);
            WriteHelpSupportLinkSettings(admConfiguration, parameters);

            // Advanced parameters are written after all the groups above, which have already been
            // assigned to the configuration by the time it runs.
            WriteAdvancedParameters(admConfiguration, parameters);

            // Translations.
            WriteTranslations(admConfiguration, parameters);
        }

        /// <summary>
        /// Null entries and entries without a name are skipped; a name the configuration does not
        /// know stops the loop with NotSupportedException before the collection is assigned back,
        /// while groups written earlier stay assigned.
        /// </summary>
        private void WriteAdvancedParameters(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            AdvancedParameter[] advParams = parameters.AdvancedParameters;
            if (advParams == null)
            {
                return;
            }

            IAdmWebUIAdvancedParameters admAdvParams = admConfiguration.AdvancedParameters;
            foreach (AdvancedParameter param in advParams)
            {
                if (param == null || string.IsNullOrEmpty(param.Name))
                {
                    continue;
                }

                // GetParameter returns null for a name the configuration does not know, which is
                // what triggers the exception below.
                IAdmWebUIAdvancedParameter admAdvParam = admAdvParams.GetParameter(param.Name);
                if (admAdvParam == null)
                {
                    throw new NotSupportedException();
                }

                // Only the values are replaced on the fetched parameter; SetParameter stores it
                // back into the collection, and the collection itself goes back to the
                // configuration after the loop.
                admAdvParam.Values = param.Values;
                admAdvParams.SetParameter(admAdvParam);
            }

            // Assigning the edited collection back hands the changes to the configuration through
            // its setter instead of relying on the fetched object being shared with it.
            admConfiguration.AdvancedParameters = admAdvParams;
        }

        /// <summary>
        /// Null help and support settings leave the stored links unchanged; otherwise both links
        /// are overwritten.
        /// </summary>
        private void WriteHelpSupportLinkSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            HelpSupportLinkSettings helpSupportLinkSettings = parameters.HelpSupportLinkSettings;
            if (helpSupportLinkSettings == null)
            {
                return;
            }

            IAdmWebUIHelpSupportLinkSettings admHelpSupportLinkSettings = admConfiguration.HelpSupportLinkSettings;
            // Both link sub-objects are edited in place on the fetched settings object, which is
            // then assigned back as a whole.
            WriteLinkElementSettings(admHelpSupportLinkSettings.HelpLink, helpSupportLinkSettings.HelpLink);
            WriteLinkElementSettings(admHelpSupportLinkSettings.SupportLink, helpSupportLinkSettings.SupportLink);
            // Same get, edit and assign-back pattern that every writer in this class follows.
            admConfiguration.HelpSupportLinkSettings = admHelpSupportLinkSettings;
        }

        /// <summary>
        /// Copies all five link fields, so a null Url, Text or HintText in the source is written as
        /// null; linkElementSettings is dereferenced without a check.
        /// </summary>
        private static void WriteLinkElementSettings(IAdmWebUILinkElementSettings admLinkElementSettings, LinkElementSettings linkElementSettings)
        {
            admLinkElementSettings.DisplayEnabled = linkElementSettings.DisplayEnabled;
            admLinkElementSettings.Url = linkElementSettings.Url;
            admLinkElementSettings.HintText = linkElementSettings.HintText;
            admLinkElementSettings.Text = linkElementSettings.Text;
            admLinkElementSettings.TargetBlankEnabled = linkElementSettings.TargetBlankEnabled;
        }

        /// <summary>
        /// Copies all eight colors; a holder that carries color settings overwrites every stored
        /// color, not only the ones that changed.
        /// </summary>
        private void WriteDesignColorsSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            DesignColorsSettings designColorsSettings = parameters.DesignColorsSettings;
            if (designColorsSettings == null)
            {
                return;
            }

            IAdmWebUIDesignColorsSettings admDesignColorsSettings = admConfiguration.DesignColorsSettings;
            admDesignColorsSettings.Accent1Color = designColorsSettings.Accent1Color;
            admDesignColorsSettings.Accent2Color = designColorsSettings.Accent2Color;
            admDesignColorsSettings.ActionButtonsColor = designColorsSettings.ActionButtonsColor;
            admDesignColorsSettings.PanesBackgroundColor = designColorsSettings.PanesBackgroundColor;
            admDesignColorsSettings.PanesBorderColor = designColorsSettings.PanesBorderColor;
            admDesignColorsSettings.SelectedItemBackgroundColor = designColorsSettings.SelectedItemBackgroundColor;
            admDesignColorsSettings.SelectedItemBorderColor = designColorsSettings.SelectedItemBorderColor;
            admDesignColorsSettings.ErrorsAndAlertsColor = designColorsSettings.ErrorsAndAlertsColor;
            admConfiguration.DesignColorsSettings = admDesignColorsSettings;
        }

        /// <summary>
        /// Skips entirely when the holder has no favicon settings, keeping the stored favicon.
        /// </summary>
        private void WriteDesignFaviconSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            DesignFaviconSettings designFaviconSettings = parameters.DesignFaviconSettings;
            if (designFaviconSettings == null)
            {
                return;
            }

            // A null byte array is written as a zero-length array; otherwise the bytes are copied
            // into a new array so later changes to the holder's array do not reach the
            // configuration object.
            byte[] faviconBytes = designFaviconSettings.FaviconBytes ?? new byte[0];
            var faviconBytesCopy = new byte[faviconBytes.Length];
            faviconBytes.CopyTo(faviconBytesCopy, 0);

            IAdmWebUIDesignFaviconSettings admDesignFaviconSettings = admConfiguration.DesignFaviconSettings;
            admDesignFaviconSettings.FaviconBytes = faviconBytesCopy;
            admConfiguration.DesignFaviconSettings = admDesignFaviconSettings;
        }

        /// <summary>
        /// Skips when the holder carries no logo settings, keeping the stored flag and bytes.
        /// </summary>
        private void WriteDesignLogoSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            DesignLogoSettings designLogoSettings = parameters.DesignLogoSettings;
            if (designLogoSettings == null)
            {
                return;
            }

            IAdmWebUIDesignLogoSettings admDesignLogoSettings = admConfiguration.DesignLogoSettings;
            admDesignLogoSettings.LogoEnabled = designLogoSettings.LogoEnabled;

            // Same null-to-empty and copy handling as the favicon: for example five logo bytes
            // become a new five-byte array, and null becomes an array of length zero.
            byte[] logoBytes = designLogoSettings.LogoBytes ?? new byte[0];
            var logoBytesCopy = new byte[logoBytes.Length];
            logoBytes.CopyTo(logoBytesCopy, 0);

            admDesignLogoSettings.LogoBytes = logoBytesCopy;
            admConfiguration.DesignLogoSettings = admDesignLogoSettings;
        }

        /// <summary>
        /// Null access control settings leave the stored ones unchanged; otherwise the type and
        /// both reference lists are replaced.
        /// </summary>
        private void WriteAccessControlForWebServers(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            AccessControlSettings settings = parameters.AccessControlForWebServers;
            if (settings == null)
            {
                return;
            }

            var admSettings = admConfiguration.AccessControlForWebServers;
            this.WriteAccessControlSettings(admSettings, settings);
            admConfiguration.AccessControlForWebServers = admSettings;
        }

        /// <summary>
        /// Writes the access control settings.
        /// </summary>
        /// <param name="admSettings">The access control settings to write to.</param>
        /// <param name="settings">The access control settings.</param>
        protected void WriteAccessControlSettings(IAdmWebUIAccessControlSettings admSettings, AccessControlSettings settings)
        {
            // Protected so derived classes can write other access control groups with the same
            // conversion; a null list in the source becomes a null array on the configuration
            // object.
            admSettings.AccessControlType = settings.AccessControlType;
            admSettings.AllowedSpecificItems = this.ToAdmObjectReferences(settings.AllowedSpecificItems);
            admSettings.DeniedSpecificItems = this.ToAdmObjectReferences(settings.DeniedSpecificItems);
        }

        /// <summary>
        /// Overwrites all six sign-in page values, including both HTML parts, whether or not their
        /// enabled flags are set.
        /// </summary>
        private void WriteSignInPageCustomizationSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            SignInPageCustomizationSettings settings = parameters.SignInPageCustomizationSettings;
            if (settings == null)
            {
                return;
            }

            IAdmWebUISignInPageCustomizationSettings admSettings = admConfiguration.SignInPageCustomizationSettings;
            admSettings.TopPartHtmlCustomizationEnabled = settings.TopPartHtmlCustomizationEnabled;
            admSettings.TopPartHtml = settings.TopPartHtml;
            admSettings.BottomPartHtmlCustomizationEnabled = settings.BottomPartHtmlCustomizationEnabled;
            admSettings.BottomPartHtml = settings.BottomPartHtml;
            admSettings.HelpSupportLinksEnabled = settings.HelpSupportLinksEnabled;
            admSettings.LanguageSelectionEnabled = settings.LanguageSelectionEnabled;
            admConfiguration.SignInPageCustomizationSettings = admSettings;
        }

        /// <summary>
        /// Skips when the holder has no username settings.
        /// </summary>
        private void WriteSignInUsernameSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            SignInUsernameSettings settings = parameters.SignInUsernameSettings;
            if (settings == null)
            {
                return;
            }

            IAdmWebUISignInUsernameSettings admSettings = admConfiguration.SignInUsernameSettings;
            admSettings.DefaultDomainEnabled = settings.DefaultDomainEnabled;
            admSettings.DefaultDomain = settings.DefaultDomain;
            // Username properties are copied into a new array before being handed to the
            // configuration object.
            admSettings.UsernameProperties = settings.UsernameProperties.ToArray();
            admSettings.ExampleTextEnabled = settings.ExampleTextEnabled;
            admSettings.ExampleText = settings.ExampleText;
            admSettings.RememberUsernameEnabled = settings.RememberUsernameEnabled;
            admConfiguration.SignInUsernameSettings = admSettings;
        }

        /// <summary>
        /// settings.CaptchaSettings is dereferenced without a check, so a holder that carries brute
        /// force settings must carry captcha settings too.
        /// </summary>
        private void WriteSignInBruteForceProtectionSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            SignInBruteForceProtectionSettings settings = parameters.SignInBruteForceProtectionSettings;
            if (settings == null)
            {
                return;
            }

            IAdmWebUISignInBruteForceProtectionSettings admSettings = admConfiguration.SignInBruteForceProtectionSettings;

            // The nested captcha sub-object is edited and set back onto the brute force settings
            // first; the brute force settings are then assigned to the configuration at the end.
            IAdmWebUICaptchaSettings admCaptchaSettings = admSettings.CaptchaSettings;
            CaptchaSettings captchaSettings = settings.CaptchaSettings;
            admCaptchaSettings.CaptchaWidth = captchaSettings.CaptchaWidth;
            admCaptchaSettings.CaptchaHeight = captchaSettings.CaptchaHeight;
            admCaptchaSettings.FontStyle = captchaSettings.FontStyle;
            admCaptchaSettings.FontFamilyName = captchaSettings.FontFamilyName;
            admCaptchaSettings.BackgroundColor = captchaSettings.BackgroundColor;
            admCaptchaSettings.FontColor = captchaSettings.FontColor;
            admCaptchaSettings.NoiseLinesColor = captchaSettings.NoiseLinesColor;
            admCaptchaSettings.NoiseColor = captchaSettings.NoiseColor;
            admCaptchaSettings.CharSet = captchaSettings.CharSet;
            admCaptchaSettings.CaptchaLength = captchaSettings.CaptchaLength;
            admCaptchaSettings.MinFontSize = captchaSettings.MinFontSize;
            admCaptchaSettings.MaxFontSize = captchaSettings.MaxFontSize;
            admCaptchaSettings.NoiseLinesCount = captchaSettings.NoiseLinesCount;
            admCaptchaSettings.NoiseLevel = captchaSettings.NoiseLevel;
            admCaptchaSettings.FontDistortionLevel = captchaSettings.FontDistortionLevel;
            admCaptchaSettings.VerticalWaveAmplitude = captchaSettings.VerticalWaveAmplitude;
            admCaptchaSettings.HorizontalWaveAmplitude = captchaSettings.HorizontalWaveAmplitude;
            admSettings.CaptchaSettings = admCaptchaSettings;

            // The scalar brute force values come after the captcha block; both end up in the same
            // object assigned below.
            admSettings.Enabled = settings.Enabled;
            admSettings.CaptchaEnabled = settings.CaptchaEnabled;
            admSettings.CaptchaAttemptsCount = settings.CaptchaAttemptsCount;
            admSettings.DelayResponseEnabled = settings.DelayResponseEnabled;
            admSettings.DelayResponseAttemptsCount = settings.DelayResponseAttemptsCount;
            admSettings.SecurityQuestionEnabled = settings.SecurityQuestionEnabled;
            admSettings.SecurityQuestionAttemptsCount = settings.SecurityQuestionAttemptsCount;
            admSettings.SecurityQuestionText = settings.SecurityQuestionText;
            admSettings.SecurityQuestionAnswer = settings.SecurityQuestionAnswer;
            admSettings.ShowGenericErrorMessageEnabled = settings.ShowGenericErrorMessageEnabled;
            admSettings.InvalidLoginWarningLimit = settings.InvalidLoginWarningLimit;

            admConfiguration.SignInBruteForceProtectionSettings = admSettings;
        }

        /// <summary>
        /// Null auto logon settings leave the stored logon type, SAML and TOTP settings untouched.
        /// </summary>
        private void WriteSignInAutoLogonSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            SignInAutoLogonSettings settings = parameters.SignInAutoLogonSettings;
            if (settings == null)
            {
                return;
            }

            IAdmWebUISignInAutoLogonSettings admSettings = admConfiguration.SignInAutoLogonSettings;
            // The stored object may support only the base interface, or also the versions 2 and 3
            // interfaces; the cast picks how much can be written.
            var newAdmSettings2 = admSettings as IAdmWebUISignInAutoLogonSettings2;
            if (newAdmSettings2 == null)
            {
                // With the base interface alone, only an enabled flag exists: it becomes true for
                // the SSO type and false for every other type, so a SAML logon type is stored as
                // disabled.
                admSettings.Enabled =
                    settings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SSO;

                admConfiguration.SignInAutoLogonSettings = admSettings;
                return;
            }

            // A non-empty configuration name means the SAML settings are taken from another
            // configuration: the type and source name are written and the method returns before
            // touching SAML or TOTP settings.
            if (!string.IsNullOrEmpty(settings.ConfigurationName))
            {
                newAdmSettings2.AutoLogonType = settings.LogonType;
                newAdmSettings2.CopySamlSettingsFrom = settings.ConfigurationName;
                admConfiguration.SignInAutoLogonSettings = newAdmSettings2;
                return;
            }

            // The copy-from link is cleared first, so writing own settings always breaks any
            // earlier link to another configuration.
            newAdmSettings2.CopySamlSettingsFrom = null;
            // SAML settings are copied only for the SAML type with settings present; every other
            // case, including SAML with null SamlSettings, clears them.
            if (settings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML && settings.SamlSettings != null)
            {
                IAdmWebUISignInSamlSettings admSamlSettings = newAdmSettings2.SamlSettings;
                admSamlSettings.EntityId = settings.SamlSettings.EntityId;
                admSamlSettings.ProviderEntityId = settings.SamlSettings.ProviderEntityId;
                admSamlSettings.ProviderSignInUrl = settings.SamlSettings.ProviderSignInUrl;
                admSamlSettings.ProviderSignOutUrl = settings.SamlSettings.ProviderSignOutUrl;
                admSamlSettings.ProviderCertificate = settings.SamlSettings.ProviderCertificate;
                newAdmSettings2.SamlSettings = admSamlSettings;
            }
            else
            {
                // Non-SAML types never keep stale SAML settings on the stored object.
                newAdmSettings2.SamlSettings = null;
            }

            // TOTP settings exist only on the version 3 interface; older objects skip this block.
            var newAdmSettings3 = admSettings as IAdmWebUISignInAutoLogonSettings3;
            if (newAdmSettings3 != null)
            {
                // TOTP is kept only when automatic logon is disabled and TOTP is enabled; for
                // example an SSO type with TOTP enabled, or a disabled type with TOTP turned off,
                // both clear it.
                if (settings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_DISABLED &&
                    settings.TotpSettings != null &&
                    settings.TotpSettings.Enabled)
                {
                    IAdmWebUISignInTotpSettings   admTotpSettings = newAdmSettings3.TotpSettings;
                    admTotpSettings.Enabled                       = settings.TotpSettings.Enabled;
                    admTotpSettings.TotpApplication               = settings.TotpSettings.TotpApplication;
                    newAdmSettings3.TotpSettings                  = admTotpSettings;
                }
                else
                {
                    // Setting TOTP to null removes the stored TOTP settings from the object.
                    newAdmSettings3.TotpSettings = null;
                }
            }

            // The logon type is written last, after the SAML and TOTP settings that depend on it.
            newAdmSettings2.AutoLogonType = settings.LogonType;
            // admSettings, newAdmSettings2 and newAdmSettings3 are the same object reached through
            // different interfaces, so assigning admSettings carries every change made above.
            admConfiguration.SignInAutoLogonSettings = admSettings;
        }

        /// <summary>
        /// A null translation array leaves stored translations untouched; an empty array rewrites
        /// them unchanged.
        /// </summary>
        private void WriteTranslations(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            TranslationOverrides[] translations = parameters.Translations;
            if (translations == null)
            {
                return;
            }

            // Stored translations are keyed by language without regard to case; when two share a
            // language, the first is kept and the others are dropped when the set is written back.
            IAdmWebUITranslation[] origTranslations = admConfiguration.GetTranslations();

            var newTranslations = new Dictionary<string, IAdmWebUITranslation>(StringComparer.OrdinalIgnoreCase);

            foreach (IAdmWebUITranslation item in origTranslations)
            {
                if (!newTranslations.ContainsKey(item.Language))
                {
                    newTranslations.Add(item.Language, item);
                }
            }

            foreach (TranslationOverrides transl in translations)
            {
                // Overrides without a language are ignored.
                if (transl == null || string.IsNullOrEmpty(transl.Language))
                {
                    continue;
                }

                // Null items mean the whole language is removed: for example stored "en" and "de"
                // with an override of "EN" whose items are null leave only "de".
                if (transl.Items == null)
                {
                    newTranslations.Remove(transl.Language);
                    continue;
                }

                IAdmWebUITranslation origTranslation;
                // A language with no stored translation gets a new, empty translation object that
                // the overrides then fill.
                if (!newTranslations.TryGetValue(transl.Language, out origTranslation))
                {
                    origTranslation = new AdmWebUITranslation { Language = transl.Language };
                    newTranslations.Add(transl.Language, origTranslation);
                }

                // The translation object is edited in place, so its new items are what
                // SetTranslations writes below.
                AddTranslationOverrides(origTranslation, transl);
            }

            // The whole set is written in one call, replacing all stored translations with the
            // merged ones.
            admConfiguration.SetTranslations(newTranslations.Values.ToArray());
        }

        /// <summary>
        /// Merges one language's overrides into its stored items; keys are compared
        /// case-sensitively here.
        /// </summary>
        private void AddTranslationOverrides(IAdmWebUITranslation origTranslation, TranslationOverrides translationOverrides)
        {
            var newItems = new Dictionary<string, IAdmWebUITranslationItem>(StringComparer.Ordinal);

            // A stored translation without items is treated as having none.
            if (origTranslation.ResourceItems != null)
            {
                foreach (IAdmWebUITranslationItem origItem in origTranslation.ResourceItems)
                {
                    // When stored items repeat a key, the first one wins.
                    if (!newItems.ContainsKey(origItem.Key))
                    {
                        newItems.Add(origItem.Key, origItem);
                    }
                }
            }

            foreach (ResourceItem item in translationOverrides.Items)
            {
                // Override items that are null or lack a key are skipped.
                if (item == null || string.IsNullOrEmpty(item.Key))
                {
                    continue;
                }

                // Keys the configuration does not use are skipped without adding or removing
                // anything, so a stored item with such a key stays as it is.
                if (!IsResourceItemUsedByConfiguration(item.Key))
                {
                    continue;
                }

                // Both Value and Comment null removes the item; for example an override of key "X"
                // with only a comment keeps "X", with a null Value and that comment.
                if (item.Value == null && item.Comment == null)
                {
                    newItems.Remove(item.Key);
                    continue;
                }

                IAdmWebUITranslationItem admTranslationItem;
                if (!newItems.TryGetValue(item.Key, out admTranslationItem))
                {
                    admTranslationItem = new AdmWebUITranslationItem { Key = item.Key };
                    newItems.Add(item.Key, admTranslationItem);
                }

                // Value and Comment are both replaced, so a null in either one overwrites the
                // stored value.
                admTranslationItem.Value = item.Value;
                admTranslationItem.Comment = item.Comment;
            }

            // Assigning ResourceItems back puts the merged items on the translation object held in
            // the dictionary.
            origTranslation.ResourceItems = newItems.Values.ToArray();
        }

        #endregion // Write configuration parameters

        #region Access control

        /// <summary>
        /// Creates the access control settings.
        /// </summary>
        /// <param name="admSettings">The (ADSI) access control settings.</param>
        /// <returns>AccessControlSettings.</returns>
        protected AccessControlSettings CreateAccessControlSettings(IAdmWebUIAccessControlSettings admSettings)
        {
            // Null reference arrays from the configuration pass through as null lists; non-null
            // ones keep their length and order.
            var allowedItems = this.ToDirectoryObjectReferences(admSettings.AllowedSpecificItems);
            var deniedItems = this.ToDirectoryObjectReferences(admSettings.DeniedSpecificItems);

            return new AccessControlSettings(admSettings.AccessControlType, allowedItems, deniedItems);
        }

        #endregion // Access control

        #region Reports

        /// <summary>
        /// Creates the reports settings.
        /// </summary>
        /// <param name="admSettings">The (ADSI) reports settings.</param>
        /// <returns>ReportsSettings.</returns>
        protected ReportsSettings CreateReportsSettings(IAdmWebUIReportsSettings admSettings)
        {
            // Protected for derived configurations that have a reports group; the values are
            // passed through without conversion.
            return new ReportsSettings(
                admSettings.ShowOverviewsEnabled,
                admSettings.OverviewVisibilityMode,
                admSettings.SpecificOverviews,
                admSettings.ShowReportsEnabled,
                admSettings.ReportsVisibilityMode,
                admSettings.SpecificReports,
                admSettings.ShowScheduledReportsEnabled,
                admSettings.ShowRecentlyViewedReportsEnabled,
                admSettings.SelfSchedulingOfReportsEnabled,
                admSettings.PinningOfReportsEnabled);
        }

        #endregion // Reports

        #region Search

        /// <summary>
        /// Creates the search settings.
        /// </summary>
        /// <param name="admSettings">The (ADSI) search settings.</param>
        /// <returns>SearchSettings.</returns>
        protected SearchSettings CreateSearchSettings(IAdmWebUISearchSettings admSettings)
        {
            // Object type arrays go through CreateSearchObjectTypes, which drops null entries;
            // each alphabet is wrapped in a new SearchAlphabet.
            return new SearchSettings(
                CreateSearchObjectTypes(admSettings.QuickSearchObjectTypes),
                CreateSearchObjectTypes(admSettings.AdvancedSearchObjectTypes),
                admSettings.AdvancedSearchProperties,
                CreateSearchObjectTypes(admSettings.AlphabeticalSearchObjectTypes),
                admSettings.AlphabeticalSearchAlphabets
                    .Select(t => new SearchAlphabet(t))
                    .ToArray());
        }

        #pragma warning disable 612
        /// <summary>
        /// Warning 612 flags use of members marked obsolete and is suppressed around this method;
        /// admObjs itself must not be null because its Length is read first.
        /// </summary>
        private static SearchObjectType[] CreateSearchObjectTypes(IAdmWebUISearchObjectType[] admObjs)
        {
            // Capacity is the input length, an upper bound because null entries are skipped.
            var objects = new List<SearchObjectType>(admObjs.Length);
            foreach (var admObj in admObjs)
            {
                if (admObj != null)
                {
                    string tooltip = null;
                    string configuratorDisplayName = null;
                    try
                    {
                        // The cast, PingIAdmWebUISearchObjectType2 and the two reads all sit in
                        // the try; if any of them throws, the values not yet read stay null and
                        // the entry is still added.
                        var admObj2 = (IAdmWebUISearchObjectType2)admObj;
                        admObj2.PingIAdmWebUISearchObjectType2();
                        tooltip = admObj2.Tooltip;
                        configuratorDisplayName = admObj2.ConfiguratorDisplayName;
                    }
                    catch (Exception)
                    {
                    }

                    // The base values always come from the version 1 interface, with the tooltip
                    // and configurator display name possibly null.
                    var objObj = new SearchObjectType(
                        admObj.DisplayName, admObj.DirectoryObjectTypes, admObj.Visible, admObj.SearchByDefault,
                        tooltip, configuratorDisplayName);
                    objects.Add(objObj);
                }
            }

            return objects.ToArray();
        }
        #pragma warning restore 612

        #endregion

        #region Sign In

        /// <summary>
        /// Values are passed straight from the stored settings; the username properties array is
        /// not copied here.
        /// </summary>
        private SignInUsernameSettings CreateSignInUsernameSettings(IAdmWebUISignInUsernameSettings admSettings)
        {
            return new SignInUsernameSettings(
                admSettings.DefaultDomainEnabled,
                admSettings.DefaultDomain,
                admSettings.UsernameProperties,
                admSettings.ExampleTextEnabled,
                admSettings.ExampleText,
                admSettings.RememberUsernameEnabled);
        }

        /// <summary>
        /// Reverse of WriteSignInAutoLogonSettings; the version 2 SAML check comes before the
        /// version 3 TOTP check.
        /// </summary>
        private SignInAutoLogonSettings CreateSignInAutoLogonSettings(IAdmWebUISignInAutoLogonSettings admSettings)
        {
            var admSettings2 = admSettings as IAdmWebUISignInAutoLogonSettings2;
            if (admSettings2 == null)
            {
                // With only the base interface the enabled flag maps to SSO when true and to the
                // disabled type when false.
                return new SignInAutoLogonSettings(admSettings.Enabled
                                                       ? ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SSO
                                                       : ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_DISABLED);
            }

            if (admSettings2.AutoLogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML)
            {
                // A non-empty copy-from name wins over any stored SAML settings and yields
                // settings built from that name alone.
                if (!string.IsNullOrEmpty(admSettings2.CopySamlSettingsFrom))
                {
                    return new SignInAutoLogonSettings(admSettings2.CopySamlSettingsFrom);
                }

                // The SAML sub-object is dereferenced without a check, so a SAML-type object with
                // no copy-from name is expected to carry SAML settings.
                IAdmWebUISignInSamlSettings admSamlSettings = admSettings2.SamlSettings;
                var samlSettings = new SignInSamlSettings(
                    admSamlSettings.EntityId,
                    admSamlSettings.ProviderEntityId,
                    admSamlSettings.ProviderSignInUrl,
                    admSamlSettings.ProviderSignOutUrl,
                    admSamlSettings.ProviderCertificate);
                return new SignInAutoLogonSettings(samlSettings);
            }

            var admSettings3 = admSettings as IAdmWebUISignInAutoLogonSettings3;
            // TOTP settings are returned only for the disabled type with TOTP present, even when
            // their enabled flag is false.
            if (admSettings3 != null &&
                admSettings3.AutoLogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_DISABLED &&
                admSettings3.TotpSettings != null)
            {
                IAdmWebUISignInTotpSettings admTotpSettings = admSettings3.TotpSettings;
                return new SignInAutoLogonSettings(
                    new SignInTotpSettings(admTotpSettings.Enabled, admTotpSettings.TotpApplication));
            }

            // Every other case keeps only the logon type; for example an SSO type returns settings
            // built from the SSO type alone, ignoring any TOTP settings.
            return new SignInAutoLogonSettings(admSettings2.AutoLogonType);
        }

        /// <summary>
        /// Passes the six sign-in page values straight through.
        /// </summary>
        private SignInPageCustomizationSettings CreateSignInPageCustomizationSettings(
            IAdmWebUISignInPageCustomizationSettings admSettings)
        {
            return new SignInPageCustomizationSettings(
                admSettings.TopPartHtmlCustomizationEnabled,
                admSettings.TopPartHtml,
                admSettings.BottomPartHtmlCustomizationEnabled,
                admSettings.BottomPartHtml,
                admSettings.HelpSupportLinksEnabled,
                admSettings.LanguageSelectionEnabled);
        }

        /// <summary>
        /// The captcha settings are built first and passed as the last constructor argument.
        /// </summary>
        private SignInBruteForceProtectionSettings CreateBruteForceProtectionSettings(
            IAdmWebUISignInBruteForceProtectionSettings admSettings)
        {
            IAdmWebUICaptchaSettings admCaptchaSettings = admSettings.CaptchaSettings;
            // The constructor takes the captcha values in its own argument order, which differs
            // from the order the write path assigns them.
            var captchaSettings = new CaptchaSettings(
                admCaptchaSettings.CaptchaWidth,
                admCaptchaSettings.CaptchaHeight,
                admCaptchaSettings.CaptchaLength,
                admCaptchaSettings.BackgroundColor,
                admCaptchaSettings.CharSet,
                admCaptchaSettings.FontDistortionLevel,
                admCaptchaSettings.FontFamilyName,
                admCaptchaSettings.FontStyle,
                admCaptchaSettings.FontColor,
                admCaptchaSettings.MinFontSize,
                admCaptchaSettings.MaxFontSize,
                admCaptchaSettings.NoiseLevel,
                admCaptchaSettings.NoiseColor,
                admCaptchaSettings.NoiseLinesCount,
                admCaptchaSettings.NoiseLinesColor,
                admCaptchaSettings.VerticalWaveAmplitude,
                admCaptchaSettings.HorizontalWaveAmplitude);

            return new SignInBruteForceProtectionSettings(
                admSettings.Enabled,
                admSettings.CaptchaEnabled,
                admSettings.CaptchaAttemptsCount,
                admSettings.DelayResponseEnabled,
                admSettings.DelayResponseAttemptsCount,
                admSettings.SecurityQuestionEnabled,
                admSettings.SecurityQuestionAttemptsCount,
                admSettings.SecurityQuestionText,
                admSettings.SecurityQuestionAnswer,
                admSettings.ShowGenericErrorMessageEnabled,
                admSettings.InvalidLoginWarningLimit,
                captchaSettings);
        }

        /// <summary>
        /// Both links are converted the same way, each into a new LinkElementSettings.
        /// </summary>
        private HelpSupportLinkSettings CreateHelpSupportLinkSettings(IAdmWebUIHelpSupportLinkSettings admSettings)
        {
            IAdmWebUILinkElementSettings admHelpLink = admSettings.HelpLink;
            var helpLink = new LinkElementSettings(
                admHelpLink.DisplayEnabled,
                admHelpLink.Url,
                admHelpLink.Text,
                admHelpLink.HintText,
                admHelpLink.TargetBlankEnabled);

            IAdmWebUILinkElementSettings admSupportLink = admSettings.SupportLink;
            var supportLink = new LinkElementSettings(
                admSupportLink.DisplayEnabled,
                admSupportLink.Url,
                admSupportLink.Text,
                admSupportLink.HintText,
                admSupportLink.TargetBlankEnabled);

            return new HelpSupportLinkSettings(helpLink, supportLink);
        }

        /// <summary>
        /// Logo bytes are passed on as returned by the configuration object, with no copy made
        /// here, unlike the write path.
        /// </summary>
        private DesignLogoSettings CreateDesignLogoSettings(IAdmWebUIDesignLogoSettings admSettings)
        {
            return new DesignLogoSettings(admSettings.LogoEnabled, admSettings.LogoBytes);
        }

        /// <summary>
        /// Favicon bytes, likewise, are passed on without a copy.
        /// </summary>
        private DesignFaviconSettings CreateDesignFaviconSettings(IAdmWebUIDesignFaviconSettings admSettings)
        {
            return new DesignFaviconSettings(admSettings.FaviconBytes);
        }

        /// <summary>
        /// Reads a fixed list of nine names in this order; names the configuration does not return
        /// are skipped, so the array may hold fewer entries.
        /// </summary>
        private static AdvancedParameter[] CreateAdvancedParameters(IAdmWebUIAdvancedParameters admAdvParams)
        {
            var advParams = new List<AdvancedParameter>();

            AddAdvancedParameter(admAdvParams, "Security.AllowedForRedirectionHosts", advParams);
            AddAdvancedParameter(admAdvParams, "Security.AuthTicketLifeTime", advParams);
            AddAdvancedParameter(admAdvParams, "Security.SignInSessionLifeTime", advParams);
            AddAdvancedParameter(admAdvParams, "Common.DisplayNameProperties", advParams);
            AddAdvancedParameter(admAdvParams, "Security.EncryptSensitiveDataEnabled", advParams);
            AddAdvancedParameter(admAdvParams, "Security.IFrameEmbeddingAllowed", advParams);
            AddAdvancedParameter(admAdvParams, "Security.RequestSigningEnabled", advParams);
            AddAdvancedParameter(admAdvParams, "Common.UseMyPropertiesPageAsDefault", advParams);
            AddAdvancedParameter(admAdvParams, "Security.IsLegacyAuthEndpointEnabled", advParams);

            return advParams.ToArray();
        }

        private static void AddAdvancedParameter(
            IAdmWebUIAdvancedParameters admAdvParams,
            string paramName,
            List<AdvancedParameter> advParams)
        {
            // A null parameter means the name is not defined on this configuration and is simply
            // left out.
            IAdmWebUIAdvancedParameter admAdvParam = admAdvParams.GetParameter(paramName);
            if (admAdvParam == null)
            {
                return;
            }

            // Values is cast to object[]; a null value stays null, and a value of any other type
            // throws InvalidCastException.
            var advParam = new AdvancedParameter(admAdvParam.Name, (object[])admAdvParam.Values);
            advParams.Add(advParam);
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Null maps to null; otherwise each element is converted in index order into an array of
        /// the same length.
        /// </summary>
        private DirectoryObjectReference[] ToDirectoryObjectReferences(IAdmObjectReference[] items)
        {
            if (items == null)
            {
                return null;
            }

            var result = new DirectoryObjectReference[items.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this.Context.AdsiConvert.ToDirectoryObjectReference(items[i]);
            }

            return result;
        }

        /// <summary>
        /// Mirror of ToDirectoryObjectReferences for the write path, turning a read-only collection
        /// into an array of the same length.
        /// </summary>
        private IAdmObjectReference[] ToAdmObjectReferences(ReadOnlyCollection<DirectoryObjectReference> items)
        {
            if (items == null)
            {
                return null;
            }

            var result = new IAdmObjectReference[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                result[i] = this.Context.AdsiConvert.ToAdmObjectReference(items[i]);
            }

            return result;
        }

        #endregion // Auxiliary methods

        #region Browsing

        /// <summary>
        /// Creates object popup settings.
        /// </summary>
        protected MouseoverPopupSettings CreateMouseoverPopupSettings(IAdmWebUIMouseoverPopupSettings admSettings)
        {
            // A null settings object yields the helper's default popup settings instead of
            // failing.
            MouseoverPopupSettings popupSettings = admSettings != null
                                                       ? new MouseoverPopupSettings(admSettings.Enabled,
                                                                              CreateMouseoverPopupSettingsForObjectTypes(admSettings.Settings))
                                                       : WebUITypeConfigurationSettingsHelper
                                                             .CreateDefaultMouseoverPopupSettings();

            return popupSettings;
        }
        
        /// <summary>
        /// admObjects is dereferenced without a check and must not be null.
        /// </summary>
        private static MouseoverPopupSettingsForObjectType[] CreateMouseoverPopupSettingsForObjectTypes(
            IAdmWebUIMouseoverPopupSettingsForObjectType[] admObjects)
        {
            // ReSharper disable PossibleNullReferenceException

            List<MouseoverPopupSettingsForObjectType> items = new List<MouseoverPopupSettingsForObjectType>(
                admObjects.Length);
            foreach (IAdmWebUIMouseoverPopupSettingsForObjectType admObj in admObjects)
            {
                // Entries that are null or have no object type are dropped.
                if (admObj != null && !String.IsNullOrEmpty(admObj.ObjectType))
                {
                    MouseoverPopupSettingsForObjectType item = new MouseoverPopupSettingsForObjectType(admObj.Enabled,
                                                                             admObj.ObjectType, admObj.DisplayAttributes);
                    items.Add(item);
                }
            }

            // The collected items go through InitMissingMouseoverPopupSettingsForObjectType before
            // being returned.
            return WebUITypeConfigurationSettingsHelper.InitMissingMouseoverPopupSettingsForObjectType(items);
            // ReSharper restore PossibleNullReferenceException
        }

        #endregion Browsing

        #region Translations

        /// <summary>
        /// Determines whether the specified resource item is used by this configuration.
        /// </summary>
        /// <param name="resourceKey">The key of the resource item.</param>
        /// <returns><c>true</c> if the resource item is used by this configuration; otherwise, <c>false</c></returns>
        protected virtual bool IsResourceItemUsedByConfiguration(string resourceKey)
        {
            // The default keeps every key; a derived class overriding this narrows which keys
            // BuildTranslations returns and which overrides WriteTranslations applies.
            return true;
        }

        private IAdmWebUITranslation[] ReadConfigurationTranslations()
        {
            // Trace messages bracket the COM call; the closing one is not logged when the call
            // fails.
            this.Context.Logger.Trace("Begin GetTranslations");

            IAdmWebUITranslation[] translations;
            try
            {
                translations = ((IAdmWebUIConfiguration)this.AdmTop).GetTranslations();
            }
            catch (COMException e)
            {
                this.Context.Logger.Error("GetTranslations failed. {0}", e);
                // A COMException is logged and turned into an empty array, so BuildTranslations
                // still returns the embedded translations; any other exception propagates.
                return new IAdmWebUITranslation[0];
            }

            this.Context.Logger.Trace("End GetTranslations");

            // May be null if GetTranslations returns null; BuildTranslations handles that case.
            return translations;
        }

        /// <summary>
        /// Example: embedded en (default), de and fr with stored DE and es gives DE merged with de,
        /// es with no embedded base, then en as the default and fr, in that order.
        /// </summary>
        private TranslationCollection MergeTranslations(
            TranslationCollection embeddedTranslations,
            IAdmWebUITranslation[] configurationTranslations)
        {
            Translation defaultTranslation = null;
            var translations = new List<Translation>();
            var builtLanguages = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmWebUITranslation cfgTraslation in configurationTranslations)
            {
                // Null translations, missing languages and repeated languages are skipped, and
                // languages are compared without regard to case, so the first stored translation
                // of a language wins.
                if (cfgTraslation == null || string.IsNullOrEmpty(cfgTraslation.Language) || builtLanguages.Contains(cfgTraslation.Language))
                {
                    continue;
                }

                // Looked up by the stored language; MergeTranslation accepts a null embedded
                // translation and then uses only the stored items.
                Translation embTranslation = embeddedTranslations[cfgTraslation.Language];
                Translation cfgTransl = this.MergeTranslation(embTranslation, cfgTraslation);

                translations.Add(cfgTransl);
                builtLanguages.Add(cfgTraslation.Language);

                // The embedded default translation is dereferenced on every pass and must not be
                // null.
                if (StringComparer.OrdinalIgnoreCase.Equals(embeddedTranslations.DefaultTranslation.Language, cfgTraslation.Language))
                {
                    defaultTranslation = cfgTransl;
                }
            }

            // When no stored translation matches the default language, the filtered embedded
            // default becomes the default.
            if (defaultTranslation == null)
            {
                // use embedded translation as default if there is no configured translation for default language
                defaultTranslation = this.RemoveUnusedItems(embeddedTranslations.DefaultTranslation);
                builtLanguages.Add(defaultTranslation.Language);
                translations.Add(defaultTranslation);
            }

            // add missing embedded translations
            foreach (Translation embTranslation in embeddedTranslations)
            {
                // Embedded languages with no stored counterpart are added after the stored ones,
                // filtered to the keys in use.
                if (!builtLanguages.Contains(embTranslation.Language))
                {
                    builtLanguages.Add(embTranslation.Language);
                    translations.Add(this.RemoveUnusedItems(embTranslation));
                }
            }

            // The default translation is always one of the entries in the list.
            return new TranslationCollection(translations, defaultTranslation);
        }

        /// <summary>
        /// Stored items come first, each getting the embedded default value for its key; embedded
        /// items for keys not yet built are appended after them.
        /// </summary>
        private Translation MergeTranslation(Translation embeddedTranslation, IAdmWebUITranslation configurationTranslation)
        {
            IAdmWebUITranslationItem[] cfgItems = configurationTranslation.ResourceItems ?? new IAdmWebUITranslationItem[0];
            int itemCount = cfgItems.Length;
            // Capacity is the larger of the two item counts, enough when the key sets overlap.
            if (embeddedTranslation != null && embeddedTranslation.Items.Count > itemCount)
            {
                itemCount = embeddedTranslation.Items.Count;
            }

            var resourceItems = new List<ResourceItem>(itemCount);
            var builtResourceKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (IAdmWebUITranslationItem cfgItem in cfgItems)
            {
                string resKey = cfgItem.Key;
                // Empty keys, repeated keys (compared without regard to case) and keys the
                // configuration does not use are skipped.
                if (string.IsNullOrEmpty(resKey) 
                    || builtResourceKeys.Contains(resKey)
                    || !IsResourceItemUsedByConfiguration(resKey))
                {
                    continue;
                }

                builtResourceKeys.Add(resKey);

                string defValue = null;
                ResourceItem embItem;
                // The embedded item supplies only the default value; the stored value and comment
                // are used even when null.
                if (embeddedTranslation != null && embeddedTranslation.Items.TryGetValue(resKey, out embItem))
                {
                    defValue = embItem.DefaultValue;
                }

                // Example: stored A with value "x" and embedded A and B give A with value "x" and
                // A's embedded default, followed by B unchanged.
                resourceItems.Add(new ResourceItem(cfgItem.Key, cfgItem.Value, cfgItem.Comment, defValue));
            }

            if (embeddedTranslation != null)
            {
                foreach (var embItem in embeddedTranslation.Items)
                {
                    // Only embedded keys in use and not already built are appended;
                    // builtResourceKeys ignores case, so a stored key differing only in case hides
                    // the embedded one.
                    if (!builtResourceKeys.Contains(embItem.Key) && IsResourceItemUsedByConfiguration(embItem.Key))
                    {
                        resourceItems.Add(embItem.Value);
                    }
                }
            }

            // The third argument, filled from IsBuiltIn in RemoveUnusedItems, is true only when an
            // embedded translation exists for this language.
            return new Translation(configurationTranslation.Language, resourceItems, embeddedTranslation != null);
        }

        private Translation RemoveUnusedItems(Translation translation)
        {
            // Keeps the items whose keys the configuration uses, in the translation's own order.
            var usedResourceitems = new List<ResourceItem>(translation.Items.Count);
            foreach (KeyValuePair<string, ResourceItem> item in translation.Items)
            {
                if (IsResourceItemUsedByConfiguration(item.Key))
                {
                    usedResourceitems.Add(item.Value);
                }
            }

            // When nothing was filtered out, the same instance is returned, which is always the
            // case with the default IsResourceItemUsedByConfiguration.
            if (usedResourceitems.Count == translation.Items.Count)
            {
                return translation;
            }

            // Otherwise a new translation keeps the language and IsBuiltIn flag with only the used
            // items.
            return new Translation(translation.Language, usedResourceitems, translation.IsBuiltIn);
        }

        #endregion // Translations

        #endregion // Internal
    }
}
