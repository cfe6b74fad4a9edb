/*
 * Adapts a Web interface configuration directory object to the web layer's settings model: it
 * reads sign-in, design, help link, search, reports and translation settings into plain settings
 * objects, and it writes edited parameter objects back. Reads go through the typed adaptee and
 * through converters from the converter factory. ReadConfigurationParameters and
 * WriteConfigurationParameters each run the full converter list first and then the settings
 * handled here, in a fixed order. Newer adaptee interfaces are probed with a cast and a Ping call
 * inside try blocks, and a failure leaves default or older values in place. Translations given to
 * the UI are the stored translations merged over the embedded ones and filtered per key by
 * IsResourceItemUsedByConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Search;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Base class for one kind of Web interface configuration; subclasses supply the configuration
    /// type, snapshot reading and the concrete parameters holder, while this class fills and
    /// applies the settings common to every kind.
    /// </summary>
    public abstract class WebUIConfiguration<TAdaptee> : DirectoryObject<TAdaptee>, IWebUIConfiguration, IDirectoryObject, IConfigurationSnapshotReader
        where TAdaptee : class, IAdmWebUIConfiguration
    {
        /// <summary>
        /// Supplies the built-in translations that stored translations are merged over; it is
        /// queried again on every BuildTranslations call.
        /// </summary>
        private readonly IEmbeddedTranslationProvider embeddedTranslationProvider;
        /// <summary>
        /// Creates both single typed converters and the full converter list used by the read and
        /// write passes.
        /// </summary>
        private readonly IConfigurationConverterFactory converterFactory;

        /// <summary>
        /// Identifies which kind of Web interface configuration the subclass represents.
        /// </summary>
        public abstract WebUIConfigurationType ConfigurationType { get; }


        /// <summary>
        /// Both services are required; a null provider or factory throws ArgumentNullException
        /// before any field is set.
        /// </summary>
        protected WebUIConfiguration(IAdmTop admTop, AdmTopAdapterContext context, IEmbeddedTranslationProvider embeddedTranslationProvider, 
            IConfigurationConverterFactory converterFactory)
            : base(admTop, context)
        {
            if (embeddedTranslationProvider == null)
                throw new ArgumentNullException("embeddedTranslationProvider");
            if (converterFactory == null)
                throw new ArgumentNullException("converterFactory");

            this.embeddedTranslationProvider = embeddedTranslationProvider;
            this.converterFactory = converterFactory;
        }


        #region IWebUIConfiguration Members

        /// <summary>
        /// Parses the adaptee's name as a relative distinguished name and returns only its value
        /// part.
        /// </summary>
        public string ConfigurationName
        {
            get { return new Rdn(Adaptee.Name).Value; }
        }

        /// <summary>
        /// Passes straight through to the adaptee, so setting it changes the underlying
        /// configuration object immediately.
        /// </summary>
        public bool Enabled
        {
            get { return Adaptee.Enabled; }
            set { Adaptee.Enabled = value; }
        }

        public AccessControlSettings AccessControlForWebServers
        {
            get
            {
                // A fresh converter is requested from the factory on every read of this property.
                return GetConfigurationConverter<IAccessControlSettingsConverter>()
                    .ConvertFromAdmConfiguration(Adaptee.AccessControlForWebServers);
            }
        }

        public AdvancedParameter[] AdvancedParameters
        {
            get
            {
                // The converter first builds a settings object from the stored parameters, and
                // GetAllParameters then flattens it into an array.
                IAdvancedParamsSettingsConverter converter =
                    GetConfigurationConverter<IAdvancedParamsSettingsConverter>();
                AdvancedParamsSettings parameters =
                    converter.ConvertParametersFromAdmConfiguration(Adaptee.AdvancedParameters);
                return parameters.GetAllParameters();
            }
        }

        /// <summary>
        /// These settings properties build a new object from the adaptee on each access, using the
        /// same Create helpers as ReadConfigurationParameters.
        /// </summary>
        public DesignColorsSettings DesignColorsSettings
        {
            get { return CreateDesignColorsSettings(Adaptee.DesignColorsSettings); }
        }

        public DesignFaviconSettings DesignFaviconSettings
        {
            get { return CreateDesignFaviconSettings(Adaptee.DesignFaviconSettings); }
        }

        public DesignLogoSettings DesignLogoSettings
        {
            get { return CreateDesignLogoSettings(Adaptee.DesignLogoSettings); }
        }

        public HelpSupportLinkSettings HelpSupportLinkSettings
        {
            get { return CreateHelpSupportLinkSettings(Adaptee.HelpSupportLinkSettings); }
        }

        public SignInUsernameSettings SignInUsernameSettings
        {
            get { return CreateSignInUsernameSettings(Adaptee.SignInUsernameSettings); }
        }

        public SignInAutoLogonSettings SignInAutoLogonSettings
        {
            get { return CreateSignInAutoLogonSettings(Adaptee.SignInAutoLogonSettings); }
        }

        public SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
        {
            get
            {
                return GetConfigurationConverter<ISignInBruteForceProtectionSettingsConverter>()
                    .ConvertFromAdmConfiguration(Adaptee.SignInBruteForceProtectionSettings);
            }
        }

        public SignInPageCustomizationSettings SignInPageCustomizationSettings
        {
            get { return CreateSignInPageCustomizationSettings(Adaptee.SignInPageCustomizationSettings); }
        }

        /// <summary>
        /// Not cached: every read merges embedded and stored translations again and queries the
        /// directory object each time.
        /// </summary>
        public TranslationCollection Translations
        {
            get { return BuildTranslations(); }
        }

        public TranslationCollection BuildTranslations()
        {
            // Embedded translations come from the provider; stored ones are read from the
            // directory object and may be empty after a COM failure.
            TranslationCollection embeddedTranslations = embeddedTranslationProvider.GetEmbeddedTranslations();
            // A null result from the directory object is treated as no stored translations, so
            // MergeTranslations always receives an array.
            IAdmWebUITranslation[] configurationTranslations = ReadConfigurationTranslations() ?? new IAdmWebUITranslation[0];
            return MergeTranslations(embeddedTranslations, configurationTranslations);
        }

        /// <summary>
        /// Produces a snapshot of this configuration; each subclass implements it, typically by
        /// using ReadConfigurationParameters.
        /// </summary>
        public abstract WebUIConfigurationSnapshot ReadSnapshot();

        /// <summary>
        /// Factory hook that lets each subclass supply its own parameters type;
        /// ReadConfigurationParameters fills the common part.
        /// </summary>
        protected abstract WebUIConfigurationParameters CreateConfigurationParametersHolder();

        /// <summary>
        /// Every converter from the factory first fills its share of the parameters. The sign-in,
        /// design and help link settings are then assigned directly, so if a converter also set one
        /// of those properties, the value assigned here replaces it.
        /// </summary>
        protected virtual WebUIConfigurationParameters ReadConfigurationParameters()
        {
            IAdmWebUIConfiguration admConfiguration = Adaptee;
            WebUIConfigurationParameters parameters = CreateConfigurationParametersHolder();

            parameters.Name = ConfigurationName;
            parameters.Enabled = Enabled;
            // The factory is asked for a new converter list on each call, and each converter reads
            // the same adaptee into the same parameters object.
            List<IConfigurationConverter> converters = converterFactory.CreateConfigurationConverters();
            foreach (IConfigurationConverter converter in converters)
                converter.ConvertFromAdmConfiguration(admConfiguration, parameters);

            parameters.SignInAutoLogonSettings = CreateSignInAutoLogonSettings(admConfiguration.SignInAutoLogonSettings);
            parameters.SignInUsernameSettings = CreateSignInUsernameSettings(admConfiguration.SignInUsernameSettings);
            parameters.SignInPageCustomizationSettings = CreateSignInPageCustomizationSettings(admConfiguration.SignInPageCustomizationSettings);
            parameters.DesignLogoSettings = CreateDesignLogoSettings(admConfiguration.DesignLogoSettings);
            parameters.DesignFaviconSettings = CreateDesignFaviconSettings(admConfiguration.DesignFaviconSettings);
            parameters.DesignColorsSettings = CreateDesignColorsSettings(admConfiguration.DesignColorsSettings);
            parameters.HelpSupportLinkSettings = CreateHelpSupportLinkSettings(admConfiguration.HelpSupportLinkSettings);
            return parameters;
        }

        /// <summary>
        /// Copies the reports and overview visibility flags and lists from the adaptee into a
        /// ReportsSettings object; a null argument throws ArgumentNullException.
        /// </summary>
        protected ReportsSettings CreateReportsSettings(IAdmWebUIReportsSettings admSettings)
        {
            if (admSettings == null)
                throw new ArgumentNullException("admSettings");

            return new ReportsSettings(admSettings.ShowOverviewsEnabled, admSettings.OverviewVisibilityMode,
                admSettings.SpecificOverviews, admSettings.ShowReportsEnabled, admSettings.ReportsVisibilityMode,
                admSettings.SpecificReports, admSettings.ShowScheduledReportsEnabled,
                admSettings.ShowRecentlyViewedReportsEnabled, admSettings.SelfSchedulingOfReportsEnabled,
                admSettings.PinningOfReportsEnabled);
        }

        /// <summary>
        /// Builds the quick, advanced and alphabetical search settings. Each object type list goes
        /// through CreateSearchObjectTypes, and each alphabet entry is wrapped in a SearchAlphabet.
        /// </summary>
        protected SearchSettings CreateSearchSettings(IAdmWebUISearchSettings admSettings)
        {
            if (admSettings == null)
                throw new ArgumentNullException("admSettings");

            return new SearchSettings(CreateSearchObjectTypes(admSettings.QuickSearchObjectTypes),
                CreateSearchObjectTypes(admSettings.AdvancedSearchObjectTypes),
                admSettings.AdvancedSearchProperties,
                CreateSearchObjectTypes(admSettings.AlphabeticalSearchObjectTypes),
                admSettings.AlphabeticalSearchAlphabets.Select(t => new SearchAlphabet(t)).ToArray());
        }

        /// <summary>
        /// Shorthand that lets subclasses and property getters ask the factory for one typed
        /// converter.
        /// </summary>
        protected T GetConfigurationConverter<T>() where T : IConfigurationConverter
        {
            return converterFactory.CreateConfigurationConverter<T>();
        }
        #endregion

        
        #region Utility methods
        /// <summary>
        /// Null entries are skipped, so the result can be shorter than the input. For example,
        /// three entries with one null give an array of two.
        /// </summary>
        private static SearchObjectType[] CreateSearchObjectTypes(IAdmWebUISearchObjectType[] admObjs)
        {
            List<SearchObjectType> objs = new List<SearchObjectType>(admObjs.Length);
            foreach (IAdmWebUISearchObjectType admObj in admObjs)
            {
                if (admObj == null)
                    continue;

                // Tooltip and configurator display name stay null unless the newer interface is
                // present and responds.
                string tooltip = null;
                string configuratorDisplayName = null;

                // The cast and the Ping call both sit inside the try block, so an invalid cast or
                // a failed Ping is swallowed and the item is still added without the extra fields.
                try
                {
                    // auto check for new INTERFACE
                    IAdmWebUISearchObjectType2 admObj2 = (IAdmWebUISearchObjectType2)admObj;
                    admObj2.PingIAdmWebUISearchObjectType2();

                    tooltip = admObj2.Tooltip;
                    configuratorDisplayName = admObj2.ConfiguratorDisplayName;
                }
                catch (Exception)
                {
                }

                SearchObjectType objDef = new SearchObjectType(
                        admObj.DisplayName,
                        admObj.DirectoryObjectTypes,
                        admObj.Visible,
                        admObj.SearchByDefault,
                        tooltip,
                        configuratorDisplayName);

                objs.Add(objDef);
            }

            return objs.ToArray();
        }

        /// <summary>
        /// Copies the username sign-in options one to one; the argument is not null-checked.
        /// </summary>
        private static SignInUsernameSettings CreateSignInUsernameSettings(IAdmWebUISignInUsernameSettings admSettings)
        {
            return new SignInUsernameSettings(admSettings.DefaultDomainEnabled, admSettings.DefaultDomain,
                admSettings.UsernameProperties, admSettings.ExampleTextEnabled, admSettings.ExampleText,
                admSettings.RememberUsernameEnabled);
        }

        /// <summary>
        /// Maps stored auto logon settings to a SignInAutoLogonSettings in this order: base
        /// interface only, then SAML (copied by name or inline), then TOTP, then the plain logon
        /// type.
        /// </summary>
        private static SignInAutoLogonSettings CreateSignInAutoLogonSettings(IAdmWebUISignInAutoLogonSettings admSettings)
        {
            var ext = admSettings as IAdmWebUISignInAutoLogonSettings2;
            // With only the base interface present, a single Enabled flag exists: true maps to IWA
            // and false maps to NONE.
            if (null == ext)
                return new SignInAutoLogonSettings(admSettings.Enabled
                    ? ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_IWA
                    : ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_NONE);

            // For SAML, a non-empty CopySamlSettingsFrom wins over inline SAML settings; the
            // result then refers to that other configuration by name and the inline values are
            // ignored.
            if (ext.AutoLogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML)
            {
                if (!string.IsNullOrEmpty(ext.CopySamlSettingsFrom))
                    return new SignInAutoLogonSettings(ext.CopySamlSettingsFrom);

                var samlSettings = ext.SamlSettings;
                return new SignInAutoLogonSettings(new SignInSamlSettings(samlSettings.EntityId,
                    samlSettings.ProviderEntityId, samlSettings.ProviderSignInUrl, samlSettings.ProviderSignOutUrl,
                    samlSettings.ProviderCertificate));
            }

            // TOTP settings are read only when the newest interface is present, the logon type is
            // NONE and TotpSettings is non-null. For example, type IWA with TOTP stored gives just
            // the IWA type.
            if (admSettings is IAdmWebUISignInAutoLogonSettings3 extTotp &&
                ((IAdmWebUISignInAutoLogonSettings2)extTotp).AutoLogonType ==
                    ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_NONE &&
                extTotp.TotpSettings != null)
            {
                var totpSettings = extTotp.TotpSettings;

                return new SignInAutoLogonSettings(new SignInTotpSettings(totpSettings.Enabled,
                    totpSettings.TotpApplication));
            }

            // Any remaining case, such as IWA, or NONE without TOTP settings, keeps only the logon
            // type.
            return new SignInAutoLogonSettings(ext.AutoLogonType);
        }

        private static SignInPageCustomizationSettings CreateSignInPageCustomizationSettings(IAdmWebUISignInPageCustomizationSettings admSettings)
        {
            return new SignInPageCustomizationSettings(admSettings.TopPartHtmlCustomizationEnabled,
                admSettings.TopPartHtml, admSettings.BottomPartHtmlCustomizationEnabled, admSettings.BottomPartHtml,
                admSettings.HelpSupportLinksEnabled, admSettings.LanguageSelectionEnabled);
        }

        /// <summary>
        /// Builds the help link and the support link from the same five link fields and pairs them,
        /// help first.
        /// </summary>
        private static HelpSupportLinkSettings CreateHelpSupportLinkSettings(IAdmWebUIHelpSupportLinkSettings admSettings)
        {
            IAdmWebUILinkElementSettings helpLink = admSettings.HelpLink;
            LinkElementSettings helpLinkSettings = new LinkElementSettings(helpLink.DisplayEnabled, helpLink.Url,
                helpLink.Text, helpLink.HintText, helpLink.TargetBlankEnabled);
            IAdmWebUILinkElementSettings supportLink = admSettings.SupportLink;
            LinkElementSettings supportLinkSettings = new LinkElementSettings(supportLink.DisplayEnabled,
                supportLink.Url, supportLink.Text, supportLink.HintText, supportLink.TargetBlankEnabled);

            return new HelpSupportLinkSettings(helpLinkSettings, supportLinkSettings);
        }

        /// <summary>
        /// Copies the eight theme color values unchanged.
        /// </summary>
        private static DesignColorsSettings CreateDesignColorsSettings(IAdmWebUIDesignColorsSettings admSettings)
        {
            return new DesignColorsSettings(admSettings.Accent1Color, admSettings.Accent2Color,
                admSettings.ActionButtonsColor, admSettings.PanesBackgroundColor, admSettings.PanesBorderColor,
                admSettings.SelectedItemBackgroundColor, admSettings.SelectedItemBorderColor,
                admSettings.ErrorsAndAlertsColor);
        }

        private static DesignLogoSettings CreateDesignLogoSettings(IAdmWebUIDesignLogoSettings admSettings)
        {
            return new DesignLogoSettings(admSettings.LogoEnabled, admSettings.LogoBytes);
        }

        private static DesignFaviconSettings CreateDesignFaviconSettings(IAdmWebUIDesignFaviconSettings admSettings)
        {
            return new DesignFaviconSettings(admSettings.FaviconBytes);
        }

        /// <summary>
        /// Reads mouseover popup settings through the newer type-configuration interface. A failed
        /// cast, Ping or read falls back to the helper's default popup settings instead of
        /// throwing.
        /// </summary>
        protected MouseoverPopupSettings CreateMouseoverPopupSettings(IAdmWebUIConfiguration admWebUiConfiguration)
        {
            if (admWebUiConfiguration == null)
                throw new ArgumentNullException("admWebUiConfiguration");

            MouseoverPopupSettings settings;
            try
            {
                IAdmWebUITypeConfiguration2 admWebUiTypeConfiguration = (IAdmWebUITypeConfiguration2)admWebUiConfiguration;
                admWebUiTypeConfiguration.PingIAdmWebUITypeConfiguration2();

                settings = new MouseoverPopupSettings(
                    admWebUiTypeConfiguration.MouseoverPopupSettings.Enabled,
                    CreateMouseoverPopupSettingsForObjectTypes(
                        admWebUiTypeConfiguration.MouseoverPopupSettings.Settings));
            }
            catch (Exception)
            {
                settings = WebUITypeConfigurationSettingsHelper.CreateDefaultMouseoverPopupSettings();
            }

            return settings;
        }

        /// <summary>
        /// Entries that are null or have an empty ObjectType are dropped. The filtered list is then
        /// passed to WebUITypeConfigurationSettingsHelper, and that call's result is returned.
        /// </summary>
        private static MouseoverPopupSettingsForObjectType[] CreateMouseoverPopupSettingsForObjectTypes(IAdmWebUIMouseoverPopupSettingsForObjectType[] admObjects)
        {
            List<MouseoverPopupSettingsForObjectType> objs = new List<MouseoverPopupSettingsForObjectType>(admObjects.Length);
            foreach (IAdmWebUIMouseoverPopupSettingsForObjectType admObj in admObjects)
            {
                if (admObj == null || string.IsNullOrEmpty(admObj.ObjectType))
                    continue;
                MouseoverPopupSettingsForObjectType objDef = new MouseoverPopupSettingsForObjectType(
                        admObj.Enabled,
                        admObj.ObjectType,
                        admObj.DisplayAttributes);

                objs.Add(objDef);
            }

            return WebUITypeConfigurationSettingsHelper.InitMissingMouseoverPopupSettingsForObjectType(objs);
        }

        /// <summary>
        /// Requires the third interface for the theme setting but pings through the second. Any
        /// exception returns settings with dark mode allowed (true).
        /// </summary>
        protected DesignThemeSettings CreateDesignThemeSettings(IAdmWebUIConfiguration admWebUiConfiguration)
        {
            if (admWebUiConfiguration == null)
                throw new ArgumentNullException("admWebUiConfiguration");

            try
            {
                IAdmWebUITypeConfiguration3 admWebUiTypeConfiguration = (IAdmWebUITypeConfiguration3)admWebUiConfiguration;
                ((IAdmWebUITypeConfiguration2)admWebUiTypeConfiguration).PingIAdmWebUITypeConfiguration2();

                return new DesignThemeSettings(admWebUiTypeConfiguration.DesignThemeSettings.AllowDarkMode);
            }
            catch (Exception)
            {
                return new DesignThemeSettings(true);
            }
        }

        /// <summary>
        /// Filter used for every translation key on read and write; the base returns true, keeping
        /// all keys, and subclasses can override it to drop keys their configuration does not use.
        /// </summary>
        protected virtual bool IsResourceItemUsedByConfiguration(string resourceKey)
        {
            return true;
        }

        /// <summary>
        /// Only COMException is caught: it is logged with the exception and yields an empty array.
        /// Any other exception propagates to the caller.
        /// </summary>
        private IAdmWebUITranslation[] ReadConfigurationTranslations()
        {
            Context.Logger.Trace("Begin GetTranslations");
            try
            {
                IAdmWebUITranslation[] translations = Adaptee.GetTranslations();
                Context.Logger.Trace("End GetTranslations");
                return translations;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                Context.Logger.Error("GetTranslations failed. {0}", e);
                return new IAdmWebUITranslation[0];
            }
        }

        /// <summary>
        /// Output order is stored languages first, then the embedded default language if no stored
        /// translation covered it, then the remaining embedded languages. Language names are
        /// compared case-insensitively, and the first stored translation for a language wins.
        /// </summary>
        private TranslationCollection MergeTranslations(TranslationCollection embeddedTranslations,
            IAdmWebUITranslation[] configurationTranslations)
        {
            Translation defaultTranslation = null;
            List<Translation> translations = new List<Translation>();
            HashSet<string> processedLanguages = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmWebUITranslation configurationTranslation in configurationTranslations)
            {
                // Null translations, empty language names and repeats are skipped. For example,
                // stored de, DE and fr give merged entries for de and fr only.
                if (configurationTranslation == null || string.IsNullOrEmpty(configurationTranslation.Language) ||
                    processedLanguages.Contains(configurationTranslation.Language))
                {
                    continue;
                }

                Translation embeddedTranslation = embeddedTranslations[configurationTranslation.Language];
                Translation mergedTranslation = MergeTranslation(embeddedTranslation, configurationTranslation);
                translations.Add(mergedTranslation);
                processedLanguages.Add(configurationTranslation.Language);

                // A stored translation whose language matches the embedded default becomes the
                // default of the result, in its merged form.
                if (StringComparer.OrdinalIgnoreCase.Equals(embeddedTranslations.DefaultTranslation.Language,
                    configurationTranslation.Language))
                {
                    defaultTranslation = mergedTranslation;
                }
            }

            // No stored translation matched the default language, so the embedded default is used
            // after filtering its keys. Continuing the de, DE, fr example with embedded en as
            // default and de also embedded, the result is de, fr, en, with en as default.
            if (defaultTranslation == null)
            {
                defaultTranslation = RemoveUnusedItems(embeddedTranslations.DefaultTranslation);
                processedLanguages.Add(defaultTranslation.Language);
                translations.Add(defaultTranslation);
            }

            // Embedded languages with no stored counterpart are added filtered; those already
            // merged are skipped.
            foreach (Translation translation in embeddedTranslations)
            {
                if (processedLanguages.Contains(translation.Language))
                    continue;

                processedLanguages.Add(translation.Language);
                translations.Add(RemoveUnusedItems(translation));
            }

            return new TranslationCollection(translations, defaultTranslation);
        }

        /// <summary>
        /// Stored items come first, each carrying the embedded item's DefaultValue when the key
        /// exists there. Embedded items whose keys were not stored follow. For example, stored A=x
        /// with embedded A and B gives A (value x, embedded default) then B as embedded.
        /// </summary>
        private Translation MergeTranslation(Translation embeddedTranslation,
            IAdmWebUITranslation configurationTranslation)
        {
            IAdmWebUITranslationItem[] resItems = configurationTranslation.ResourceItems ?? new IAdmWebUITranslationItem[0];
            int itemsCount = resItems.Length;
            // List capacity is the larger of the stored and embedded item counts; this only sizes
            // the list and does not limit it.
            if (embeddedTranslation != null && embeddedTranslation.Items.Count > itemsCount)
                itemsCount = embeddedTranslation.Items.Count;

            List<ResourceItem> items = new List<ResourceItem>(itemsCount);
            // Duplicate stored keys are detected case-insensitively, so the first spelling of a
            // key wins.
            HashSet<string> processedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmWebUITranslationItem item in resItems)
            {
                // Empty keys, repeated keys and keys rejected by IsResourceItemUsedByConfiguration
                // are skipped.
                if (string.IsNullOrEmpty(item.Key) || processedKeys.Contains(item.Key) || !IsResourceItemUsedByConfiguration(item.Key))
                    continue;

                processedKeys.Add(item.Key);

                string defaultValue = null;
                ResourceItem embeddedItem;
                if (embeddedTranslation != null && embeddedTranslation.Items.TryGetValue(item.Key, out embeddedItem))
                    defaultValue = embeddedItem.DefaultValue;

                items.Add(new ResourceItem(item.Key, item.Value, item.Comment, defaultValue));
            }

            // Embedded items are added as they are, without stored values, only when their key was
            // not already taken from storage and passes the filter.
            if (embeddedTranslation != null)
            {
                foreach (KeyValuePair<string, ResourceItem> item in embeddedTranslation.Items)
                {
                    if (!processedKeys.Contains(item.Key) && IsResourceItemUsedByConfiguration(item.Key))
                        items.Add(item.Value);
                }
            }

            // Visibility defaults to true and is read only when the translation responds to the
            // newer interface's Ping; any exception keeps the default.
            bool isVisible = true;
            IAdmWebUITranslation2 admWebUiTranslation2 = configurationTranslation as IAdmWebUITranslation2;
            if (admWebUiTranslation2 != null)
            {
                try
                {
                    admWebUiTranslation2.PingIAdmWebUITranslation2();
                    isVisible = admWebUiTranslation2.IsVisible;
                }
                catch (Exception)
                {}
            }
            // A translation counts as built in exactly when an embedded translation exists for its
            // language.
            return new Translation(configurationTranslation.Language, items, embeddedTranslation != null,
                isVisible);
        }

        /// <summary>
        /// Returns the same instance when no key is filtered out; otherwise it returns a new
        /// Translation with the kept items and the original language, built-in flag and visibility.
        /// </summary>
        private Translation RemoveUnusedItems(Translation translation)
        {
            List<ResourceItem> items = new List<ResourceItem>(translation.Items.Count);
            foreach (KeyValuePair<string, ResourceItem> item in translation.Items)
            {
                if (IsResourceItemUsedByConfiguration(item.Key))
                    items.Add(item.Value);
            }

            if (items.Count == translation.Items.Count)
                return translation;

            return new Translation(translation.Language, items, translation.IsBuiltIn, translation.IsVisible);
        }
        #endregion


        /// <summary>
        /// Applies a partial update: Enabled is written only when it has a value, and each Write
        /// helper returns without changes when its part of the parameters is null. Converters run
        /// first, then the settings handled here, with translations last.
        /// </summary>
        protected void WriteConfigurationParameters(WebUIConfigurationParameters parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            IAdmWebUIConfiguration admConfiguration = Adaptee;
            if (parameters.Enabled.HasValue)
                admConfiguration.Enabled = parameters.Enabled.Value;
            List<IConfigurationConverter> converters = converterFactory.CreateConfigurationConverters();
            foreach (IConfigurationConverter converter in converters)
                converter.ConvertToAdmConfiguration(parameters, admConfiguration);

            WriteSignInAutoLogonSettings(admConfiguration, parameters);
            WriteSignInUsernameSettings(admConfiguration, parameters);
            WriteSignInPageCustomizationSettings(admConfiguration, parameters);
            WriteDesignLogoSettings(admConfiguration, parameters);
            WriteDesignFaviconSettings(admConfiguration, parameters);
            WriteDesignColorsSettings(admConfiguration, parameters);
            WriteHelpSupportLinkSettings(admConfiguration, parameters);
            WriteTranslations(admConfiguration, parameters);
        }

        /// <summary>
        /// Follows the read, edit and assign-back pattern used by every Write helper: the
        /// sub-object is read from the configuration, its fields are set, and it is written back
        /// through the same property.
        /// </summary>
        private static void WriteHelpSupportLinkSettings(IAdmWebUIConfiguration admConfiguration,
            WebUIConfigurationParameters parameters)
        {
            HelpSupportLinkSettings linkSettings = parameters.HelpSupportLinkSettings;
            if (linkSettings == null)
                return;
            IAdmWebUIHelpSupportLinkSettings admLinkSettings = admConfiguration.HelpSupportLinkSettings;
            WriteLinkElementSettings(admLinkSettings.HelpLink, linkSettings.HelpLink);
            WriteLinkElementSettings(admLinkSettings.SupportLink, linkSettings.SupportLink);
            admConfiguration.HelpSupportLinkSettings = admLinkSettings;
        }

        /// <summary>
        /// Copies all five link fields; the target and source are not null-checked.
        /// </summary>
        private static void WriteLinkElementSettings(IAdmWebUILinkElementSettings admLinkElementSettings, LinkElementSettings linkElementSettings)
        {
            admLinkElementSettings.DisplayEnabled = linkElementSettings.DisplayEnabled;
            admLinkElementSettings.Url = linkElementSettings.Url;
            admLinkElementSettings.HintText = linkElementSettings.HintText;
            admLinkElementSettings.Text = linkElementSettings.Text;
            admLinkElementSettings.TargetBlankEnabled = linkElementSettings.TargetBlankEnabled;
        }

        private static void WriteDesignColorsSettings(IAdmWebUIConfiguration admConfiguration,
            WebUIConfigurationParameters parameters)
        {
            DesignColorsSettings colorSettings = parameters.DesignColorsSettings;
            if (colorSettings == null)
                return;
            IAdmWebUIDesignColorsSettings admColorSettings = admConfiguration.DesignColorsSettings;
            admColorSettings.Accent1Color = colorSettings.Accent1Color;
            admColorSettings.Accent2Color = colorSettings.Accent2Color;
            admColorSettings.ActionButtonsColor = colorSettings.ActionButtonsColor;
            admColorSettings.PanesBackgroundColor = colorSettings.PanesBackgroundColor;
            admColorSettings.PanesBorderColor = colorSettings.PanesBorderColor;
            admColorSettings.SelectedItemBackgroundColor = colorSettings.SelectedItemBackgroundColor;
            admColorSettings.SelectedItemBorderColor = colorSettings.SelectedItemBorderColor;
            admColorSettings.ErrorsAndAlertsColor = colorSettings.ErrorsAndAlertsColor;
            admConfiguration.DesignColorsSettings = admColorSettings;
        }

        private static void WriteDesignFaviconSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            var settings = parameters.DesignFaviconSettings;

            if (null == settings)
                return;

            // A null favicon becomes an empty array, and the bytes are copied into a new array, so
            // the configuration does not receive the same array instance the parameters hold.
            byte[] src = settings.FaviconBytes ?? new byte[0];
            byte[] dest = new byte[src.Length];
            src.CopyTo(dest, 0);
            var admSettings = admConfiguration.DesignFaviconSettings;
            admSettings.FaviconBytes = dest;
            admConfiguration.DesignFaviconSettings = admSettings;
        }

        private static void WriteDesignLogoSettings(IAdmWebUIConfiguration admConfiguration,
            WebUIConfigurationParameters parameters)
        {
            DesignLogoSettings logoSettings = parameters.DesignLogoSettings;
            if (logoSettings == null)
                return;

            IAdmWebUIDesignLogoSettings admLogoSettings = admConfiguration.DesignLogoSettings;
            admLogoSettings.LogoEnabled = logoSettings.LogoEnabled;
            // Same handling as for the favicon: null becomes empty, and the bytes are copied into
            // a new array before storing.
            byte[] src = logoSettings.LogoBytes ?? new byte[0];
            byte[] dest = new byte[src.Length];
            src.CopyTo(dest, 0);
            admLogoSettings.LogoBytes = dest;
            admConfiguration.DesignLogoSettings = admLogoSettings;
        }

        private static void WriteSignInPageCustomizationSettings(IAdmWebUIConfiguration admConfiguration,
            WebUIConfigurationParameters parameters)
        {
            SignInPageCustomizationSettings signInPageCustomizationSettings =
                parameters.SignInPageCustomizationSettings;
            if (signInPageCustomizationSettings == null)
                return;

            IAdmWebUISignInPageCustomizationSettings admCustomizationSettings =
                admConfiguration.SignInPageCustomizationSettings;
            admCustomizationSettings.TopPartHtmlCustomizationEnabled =
                signInPageCustomizationSettings.TopPartHtmlCustomizationEnabled;
            admCustomizationSettings.TopPartHtml = signInPageCustomizationSettings.TopPartHtml;
            admCustomizationSettings.BottomPartHtmlCustomizationEnabled =
                signInPageCustomizationSettings.BottomPartHtmlCustomizationEnabled;
            admCustomizationSettings.BottomPartHtml =signInPageCustomizationSettings.BottomPartHtml;
            admCustomizationSettings.HelpSupportLinksEnabled =
                signInPageCustomizationSettings.HelpSupportLinksEnabled;
            admCustomizationSettings.LanguageSelectionEnabled =
                signInPageCustomizationSettings.LanguageSelectionEnabled;

            admConfiguration.SignInPageCustomizationSettings = admCustomizationSettings;
        }

        private static void WriteSignInUsernameSettings(IAdmWebUIConfiguration admConfiguration,
            WebUIConfigurationParameters parameters)
        {
            SignInUsernameSettings settings = parameters.SignInUsernameSettings;
            if (settings == null)
                return;

            IAdmWebUISignInUsernameSettings admSettings = admConfiguration.SignInUsernameSettings;
            admSettings.DefaultDomainEnabled = settings.DefaultDomainEnabled;
            admSettings.DefaultDomain = settings.DefaultDomain;
            // The username properties are turned into an array because the adaptee property is
            // assigned an array.
            admSettings.UsernameProperties = settings.UsernameProperties.ToArray();
            admSettings.ExampleTextEnabled = settings.ExampleTextEnabled;
            admSettings.ExampleText = settings.ExampleText;
            admSettings.RememberUsernameEnabled = settings.RememberUsernameEnabled;

            admConfiguration.SignInUsernameSettings = admSettings;
        }

        /// <summary>
        /// Mirrors CreateSignInAutoLogonSettings in reverse. A named source configuration sets only
        /// the type and copy-from name; otherwise the SAML and TOTP parts are written or cleared to
        /// match the logon type. The base object is assigned back at the end.
        /// </summary>
        private static void WriteSignInAutoLogonSettings(IAdmWebUIConfiguration admConfiguration,
                                                         WebUIConfigurationParameters parameters)
        {
            SignInAutoLogonSettings settings = parameters.SignInAutoLogonSettings;

            if (null == settings)
                return;

            IAdmWebUISignInAutoLogonSettings baseSettings = admConfiguration.SignInAutoLogonSettings;

            //fallback for old ADM server without IAdmWebUISignInAutoLogonSettings2
            if (null == (baseSettings as IAdmWebUISignInAutoLogonSettings2))
            {
                // The base interface can store only IWA as enabled; every other logon type,
                // including SAML, is written as disabled.
                baseSettings.Enabled =
                    (settings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_IWA);
                admConfiguration.SignInAutoLogonSettings = baseSettings;
                return;
            }

            IAdmWebUISignInAutoLogonSettings2 admSettings = (IAdmWebUISignInAutoLogonSettings2) baseSettings;

            // With a source configuration name, existing inline SAML and TOTP values are left as
            // stored; only the type and the copy-from reference change.
            if (!string.IsNullOrEmpty(settings.ConfigurationName))
            {
                admSettings.AutoLogonType = settings.LogonType;
                admSettings.CopySamlSettingsFrom = settings.ConfigurationName;
            }
            else
            {
                // The copy-from reference is cleared so that the read side uses the inline SAML
                // settings written next, or none.
                admSettings.CopySamlSettingsFrom = null;
                // Inline SAML values are stored only for type SAML with settings supplied; every
                // other case clears them to null.
                if (settings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML &&
                    settings.SamlSettings != null)
                {
                    IAdmWebUISignInSamlSettings admSamlSettings = admSettings.SamlSettings;
                    admSamlSettings.EntityId = settings.SamlSettings.EntityId;
                    admSamlSettings.ProviderEntityId = settings.SamlSettings.ProviderEntityId;
                    admSamlSettings.ProviderSignInUrl = settings.SamlSettings.ProviderSignInUrl;
                    admSamlSettings.ProviderSignOutUrl = settings.SamlSettings.ProviderSignOutUrl;
                    admSamlSettings.ProviderCertificate = settings.SamlSettings.ProviderCertificate;
                    admSettings.SamlSettings = admSamlSettings;
                }
                else
                {
                    admSettings.SamlSettings = null;
                }

                //totp
                if (baseSettings is IAdmWebUISignInAutoLogonSettings3 ext3)
                {
                    // TOTP is stored only for type NONE with enabled TOTP settings; anything else,
                    // including disabled TOTP, clears it. This matches the read side, which looks
                    // for TOTP only under type NONE.
                    if (settings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_NONE &&
                        settings.TotpSettings != null && settings.TotpSettings.Enabled)
                    {
                        var totpSettings = ext3.TotpSettings;
                        totpSettings.Enabled = settings.TotpSettings.Enabled;
                        totpSettings.TotpApplication = settings.TotpSettings.TotpApplication;

                        ext3.TotpSettings = totpSettings;
                    }
                    else
                    {
                        ext3.TotpSettings = null;
                    }
                }

                // The type is set after the SAML and TOTP parts in this branch, so it is written
                // last.
                admSettings.AutoLogonType = settings.LogonType;
            }

            admConfiguration.SignInAutoLogonSettings = baseSettings;
        }

        /// <summary>
        /// A null overrides array leaves the stored translations unchanged; otherwise the full
        /// translation set is rebuilt and replaced in a single SetTranslations call.
        /// </summary>
        private void WriteTranslations(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            TranslationOverrides[] translationsOverrides = parameters.Translations;
            if (translationsOverrides == null)
                return;

            IAdmWebUITranslation[] origTranslations = admConfiguration.GetTranslations() ?? new IAdmWebUITranslation[0];
            Dictionary<string, IAdmWebUITranslation> translations =
                new Dictionary<string, IAdmWebUITranslation>(StringComparer.OrdinalIgnoreCase);
            // Stored translations are indexed case-insensitively by language, and the first entry
            // wins on duplicates.
            foreach (IAdmWebUITranslation origTranslation in origTranslations)
            {
                if (!translations.ContainsKey(origTranslation.Language))
                    translations.Add(origTranslation.Language, origTranslation);
            }

            foreach (TranslationOverrides translationOverrides in translationsOverrides)
            {
                if (translationOverrides == null || string.IsNullOrEmpty(translationOverrides.Language))
                    continue;

                // An override with null Items deletes the whole language. For example,
                // Language=fr, Items=null removes fr from the stored set.
                if (translationOverrides.Items == null)
                {
                    translations.Remove(translationOverrides.Language);
                }
                else
                {
                    IAdmWebUITranslation origTranslation;
                    // A language with no stored translation is created and made visible before the
                    // overrides are applied.
                    if (!translations.TryGetValue(translationOverrides.Language, out origTranslation))
                    {
                        origTranslation = new AdmWebUITranslation();
                        origTranslation.Language = translationOverrides.Language;
                        SetTranslationVisible(origTranslation, true);
                        translations.Add(translationOverrides.Language, origTranslation);
                    }
                    AddTranslationOverrides(origTranslation, translationOverrides);

                }
            }

            admConfiguration.SetTranslations(translations.Values.ToArray());
        }

        /// <summary>
        /// A non-null IsVisible is applied first. Empty Items then means a visibility-only change,
        /// and the stored items are left as they are.
        /// </summary>
        private void AddTranslationOverrides(IAdmWebUITranslation origTranslation,
                                             TranslationOverrides translationOverrides)
        {
            if (translationOverrides.IsVisible != null)
                SetTranslationVisible(origTranslation, translationOverrides.IsVisible.Value);

            if (translationOverrides.Items != null && translationOverrides.Items.Length == 0)
                return;

            // Stored items are keyed with an ordinal, case-sensitive comparer, unlike the
            // case-insensitive key check used when merging for reading.
            Dictionary<string, IAdmWebUITranslationItem> items =
                new Dictionary<string, IAdmWebUITranslationItem>(StringComparer.Ordinal);
            if (origTranslation.ResourceItems != null)
            {
                foreach (IAdmWebUITranslationItem item in origTranslation.ResourceItems)
                {
                    if (!items.ContainsKey(item.Key))
                        items.Add(item.Key, item);
                }
            }

            foreach (ResourceItem translationItem in translationOverrides.Items)
            {
                // Override items that are null, have an empty key or are rejected by
                // IsResourceItemUsedByConfiguration are ignored.
                if (translationItem != null && !string.IsNullOrEmpty(translationItem.Key) && IsResourceItemUsedByConfiguration(translationItem.Key))
                {
                    // An override with both Value and Comment null deletes the stored key. For
                    // example, Key=Title with null Value and null Comment removes Title, while
                    // Value=null with Comment=x keeps Title with a null value.
                    if (translationItem.Value == null && translationItem.Comment == null)
                    {
                        items.Remove(translationItem.Key);
                    }
                    else
                    {
                        IAdmWebUITranslationItem item;
                        if (!items.TryGetValue(translationItem.Key, out item))
                        {
                            item = new AdmWebUITranslationItem();
                            item.Key = translationItem.Key;
                            items.Add(translationItem.Key, item);
                        }
                        item.Value = translationItem.Value;
                        item.Comment = translationItem.Comment;
                    }
                }
            }
            // Replaces the translation's whole item array with the edited set.
            origTranslation.ResourceItems = items.Values.ToArray();
        }

        /// <summary>
        /// Sets visibility only when the translation supports the newer interface and its Ping
        /// succeeds; otherwise nothing is written and no error reaches the caller.
        /// </summary>
        private static void SetTranslationVisible(IAdmWebUITranslation admTranslation, bool isVisible)
        {
            IAdmWebUITranslation2 admTranslation2 = admTranslation as IAdmWebUITranslation2;
            if (admTranslation2 != null)
            {
                bool admTranslation2Ok = false;
                try
                {
                    admTranslation2.PingIAdmWebUITranslation2();
                    admTranslation2Ok = true;
                }
                catch (Exception)
                { }
                if (admTranslation2Ok)
                    admTranslation2.IsVisible = isVisible;
            }
        }
    }
}
