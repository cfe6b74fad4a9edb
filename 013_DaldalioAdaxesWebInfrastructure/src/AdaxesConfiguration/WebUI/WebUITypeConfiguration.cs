/*
 * Adapts one web interface type configuration object from the Adm interop layer to the
 * IWebUITypeConfiguration contract, converting between Adm settings objects and the web layer's
 * settings types in both directions. Reads go through the property getters or
 * ReadConfigurationParameters, which build web-side objects from the adaptee on every call;
 * GetSnapshot bundles those parameters with the type id and the translations. Writes go through
 * ModifyConfigurationAsync, which passes the parameters to WriteConfigurationParameters and then
 * returns SetInfoAsync; the section writers edit each Adm sub-object and assign it back. CopyTo
 * copies settings onto another wrapper's adaptee, and report lookups made while writing home page
 * items share a lazily created IReportQueries field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Search;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Search;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Holds no settings of its own: members read or write the adaptee exposed by the base class,
    /// and the two fields declared here serve only report argument conversion and report lookup.
    /// </summary>
    [ServiceRegistration(typeof(IWebUITypeConfiguration))]
    public class WebUITypeConfiguration : WebUIConfiguration<IAdmWebUITypeConfiguration>, IWebUITypeConfiguration
    {
        /// <summary>
        /// Converts report arguments between Adm and web form for home page charts and report
        /// content items, in both directions; the constructor rejects null for it.
        /// </summary>
        private readonly IReportConvert reportConvert;
        /// <summary>
        /// Set on the first call to GetReport and reused after that; it stays null until a report
        /// content item or chart is written.
        /// </summary>
        private IReportQueries reportQueries;

        /// <summary>
        /// Only reportConvert is checked here; the other arguments go to the base constructor as
        /// given.
        /// </summary>
        public WebUITypeConfiguration(IAdmTop admTop, AdmTopAdapterContext context, IEmbeddedTranslationProvider embeddedTranslationProvider, IConfigurationConverterFactory converterFactory, IReportConvert reportConvert)
            : base(admTop, context, embeddedTranslationProvider, converterFactory)
        {
            if (reportConvert == null)
            {
                throw new ArgumentNullException("reportConvert");
            }

            this.reportConvert = reportConvert;
        }

        #region IWebUITypeConfiguration

        /// <summary>
        /// Reads and writes straight through to the adaptee; the setter only changes the Adm object
        /// and makes no save call.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.Adaptee.DisplayName;
            }

            set
            {
                this.Adaptee.DisplayName = value;
            }
        }

        /// <summary>
        /// GetSnapshot passes this string to the Guid constructor, so it must be in a form that
        /// constructor accepts.
        /// </summary>
        public string WebUITypeId
        {
            get
            {
                return this.Adaptee.WebUITypeId;
            }
        }

        /// <summary>
        /// Taken from the adaptee's components settings, not from a flag on the configuration root.
        /// </summary>
        public bool IsSelfPasswordResetEnabled
        {
            get
            {
                return this.Adaptee.ComponentsSettings.PasswordSelfServiceEnabled;
            }
        }

        /// <summary>
        /// Pass-through like DisplayName; ReadConfigurationParameters reads it through this
        /// property, and CopyTo copies the Adm value directly.
        /// </summary>
        public int Priority
        {
            get
            {
                return this.Adaptee.Priority;
            }

            set
            {
                this.Adaptee.Priority = value;
            }
        }

        public bool IsSignInUseCommonSettingsEnabled
        {
            get
            {
                return this.Adaptee.SignInUseCommonSettingsEnabled;
            }
        }

        /// <summary>
        /// Converter-backed getters like this one obtain a converter from the base and convert the
        /// current Adm value on every read; the getter keeps no cache, so each read repeats the
        /// conversion.
        /// </summary>
        public AccessControlSettings AccessControlForUsers
        {
            get
            {
                return GetConfigurationConverter<IAccessControlSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.AccessControlForUsers);
            }
        }

        public ActionsSettings ActionsSettings
        {
            get
            {
                return GetConfigurationConverter<IActionsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.ActionsSettings);
            }
        }

        /// <summary>
        /// Uses the same static helper as ReadConfigurationParameters, so the property and the
        /// parameters holder are built by identical code.
        /// </summary>
        public BrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
        {
            get
            {
                return CreateBrowsingAccountPasswordStatusSettings(Adaptee.BrowsingAccountPasswordStatusSettings);
            }
        }

        public BrowsingColumnsSettings BrowsingColumnsSettings
        {
            get
            {
                return GetConfigurationConverter<IBrowsingColumnsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.BrowsingColumnsSettings);
            }
        }

        public BrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
        {
            get
            {
                return GetConfigurationConverter<IBrowsingFilterOptionsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.BrowsingFilterOptionsSettings);
            }
        }

        /// <summary>
        /// The top-level node is converted through Context.AdsiConvert, so this read depends on the
        /// context's converter.
        /// </summary>
        public BrowsingNavigationSettings BrowsingNavigationSettings
        {
            get
            {
                return CreateBrowsingNavigationSettings(Adaptee.BrowsingNavigationSettings);
            }
        }

        public BrowsingUserImagesSettings BrowsingUserImagesSettings
        {
            get
            {
                return CreateBrowsingUserImagesSettings(Adaptee.BrowsingUserImagesSettings);
            }
        }

        public ComponentsSettings ComponentsSettings
        {
            get
            {
                return GetConfigurationConverter<IComponentsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.ComponentsSettings);
            }
        }

        /// <summary>
        /// Receives the whole adaptee, as CreateMouseoverPopupSettings does; on the write side
        /// these two sections are reached through the IAdmWebUITypeConfiguration3 and
        /// IAdmWebUITypeConfiguration2 casts.
        /// </summary>
        public DesignThemeSettings DesignThemeSettings
        {
            get
            {
                return CreateDesignThemeSettings(this.Adaptee);
            }
        }

        public HomePageCardsSettings HomePageCardsSettings
        {
            get
            {
                return GetConfigurationConverter<IHomePageCardsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.HomePageCardsSettings);
            }
        }

        /// <summary>
        /// The helper drops charts whose ReportId is not a Guid, so the result can hold fewer
        /// charts than the Adm collection.
        /// </summary>
        public HomePageChartsSettings HomePageChartsSettings
        {
            get
            {
                return CreateHomepageChartsSettings(Adaptee.HomePageChartsSettings);
            }
        }

        /// <summary>
        /// Report items that convert to null are left out; content types with no matching case
        /// still appear as UnknownHomePageContentItem.
        /// </summary>
        public HomePageContentSettings HomePageContentSettings
        {
            get
            {
                return CreateHomePageContentSettings(Adaptee.HomePageContentSettings);
            }
        }

        public HomePageHeaderSettings HomePageHeaderSettings
        {
            get
            {
                return CreateHomePageHeaderSettings(Adaptee.HomePageHeaderSettings);
            }
        }

        public ManagementExecutionLogSettings ManagementExecutionLogSettings
        {
            get
            {
                return CreateManagementExecutionLogSettings(Adaptee.ManagementExecutionLogSettings);
            }
        }

        public ManagementFormsViewsSettings ManagementFormsViewsSettings
        {
            get
            {
                return GetConfigurationConverter<IManagementFormsViewsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.ManagementFormsViewsSettings);
            }
        }

        public ManagementOperationsSettings ManagementOperationsSettings
        {
            get
            {
                return GetConfigurationConverter<IManagementOperationsSettingsConverter>()
                        .ConvertFromAdmConfiguration(Adaptee.ManagementOperationsSettings);
            }
        }

        public MouseoverPopupSettings MouseoverPopupSettings
        {
            get
            {
                return CreateMouseoverPopupSettings(Adaptee);
            }
        }

        public PageFooterSettings PageFooterSettings
        {
            get
            {
                return CreatePageFooterSettings(Adaptee.PageFooterSettings);
            }
        }

        /// <summary>
        /// Unlike the other converter getters, this one hands the converter the whole adaptee
        /// instead of a settings sub-object.
        /// </summary>
        public QuickSelectFilterSettings QuickSelectFilterSettings
        {
            get
            {
                return GetConfigurationConverter<IQuickSelectFilterSettingsConverter>().ConvertFromAdmConfiguration(Adaptee);
            }
        }

        /// <summary>
        /// Built by the same helper that ReadConfigurationParameters uses for its ReportsSettings
        /// value.
        /// </summary>
        public ReportsSettings ReportsSettings
        {
            get
            {
                return CreateReportsSettings(Adaptee.ReportsSettings);
            }
        }

        public SearchSettings SearchSettings
        {
            get
            {
                return CreateSearchSettings(Adaptee.SearchSettings);
            }
        }

        /// <summary>
        /// Builds a snapshot from the parsed type id, the parameters from
        /// ReadConfigurationParameters, the translations from BuildTranslations and the initial
        /// built-in configuration id. Entry and exit are traced; any exception is traced along with
        /// the exit message and then rethrown.
        /// </summary>
        public WebUITypeConfigurationSnapshot GetSnapshot()
        {
            Context.Logger.Trace("Enter {0}", "AdmWebUITypeConfigurationWrapper.GetConfiguration");

            try
            {
                // The local holds one adaptee reference, so the id and
                // InitialBuiltInConfigurationId are both read from it.
                var adapter = Adaptee;

                // A null or malformed WebUITypeId makes the Guid constructor throw; the catch
                // below traces that exception and rethrows it.
                var orderedId = new Guid(adapter.WebUITypeId);
                // The cast holds because ReadConfigurationParameters below returns the
                // WebUITypeConfigurationParameters instance it filled.
                var configurationParameters = (WebUITypeConfigurationParameters)ReadConfigurationParameters();
                var translations = BuildTranslations();
                var orderedSnapshot = new WebUITypeConfigurationSnapshot(
                    orderedId, configurationParameters, translations, adapter.InitialBuiltInConfigurationId);

                Context.Logger.Trace("Exit {0}", "AdmWebUITypeConfigurationWrapper.GetConfiguration");
                return orderedSnapshot;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "AdmWebUITypeConfigurationWrapper.GetConfiguration", ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Order matters: every section is first written onto the adaptee, then the name, and only
        /// then is SetInfoAsync called; the task it returns is handed to the caller unchanged.
        /// </summary>
        public Task<OperationResult> ModifyConfigurationAsync(WebUITypeConfigurationParameters modifications)
        {
            // The method is not async, so this exception is thrown directly to the caller and does
            // not come through a task.
            if (modifications == null)
            {
                throw new ArgumentNullException("modifications");
            }

            // Exceptions from here, such as NotSupportedException from the home page content or
            // version-specific writers, also escape directly; SetInfoAsync is then never reached,
            // and the sections already written stay on the adaptee.
            WriteConfigurationParameters(modifications);

            var ac = this.Adaptee;
            // The name is set through the ADSI IADs.Put call with the "name" attribute, not
            // through a typed property; a null Name leaves it as it is.
            if (modifications.Name != null)
            {
                ((IADs)ac).Put("name", modifications.Name);
            }

            return this.SetInfoAsync();
        }

        /// <summary>
        /// Assigns the sign-in, access control, design, help, advanced, browsing, management,
        /// reports, search, home page, actions and footer settings from this adaptee to the
        /// destination wrapper's adaptee; nothing in this method saves the destination. The
        /// destination must implement IRawAdapteeProvider&lt;IAdmTop&gt; with an
        /// IAdmWebUITypeConfiguration adaptee, or the cast throws InvalidCastException.
        /// </summary>
        public void CopyTo(IWebUITypeConfiguration destinationWrapper)
        {
            if (destinationWrapper == null)
            {
                throw new ArgumentNullException("destinationWrapper");
            }

            var destinationAdaxesWebUITypeConfiguration = (IAdmWebUITypeConfiguration)((IRawAdapteeProvider<IAdmTop>)destinationWrapper).Adaptee;
            var adaxesWebUITypeConfiguration = this.Adaptee;

            // The as-cast gives null when the source settings do not implement the version-2
            // interface; the SAML step is then skipped, and the destination's
            // SignInAutoLogonSettings is assigned null.
            var signInAutoLogonSettings = adaxesWebUITypeConfiguration.SignInAutoLogonSettings as IAdmWebUISignInAutoLogonSettings2;
            if (signInAutoLogonSettings != null)
            {
                // For Kerberos identity with SAML token auto-logon, CopySamlSettingsFrom is
                // pointed at this type's WebUITypeId; for any other auto-logon type, SamlSettings
                // is cleared. Both changes are made on the object read from the source, before it
                // is assigned to the destination.
                if (signInAutoLogonSettings.AutoLogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_KERBEROSIDENTITY_SAMLTOKEN)
                {
                    signInAutoLogonSettings.CopySamlSettingsFrom = this.WebUITypeId;
                }
                else
                {
                    signInAutoLogonSettings.SamlSettings = null;
                }
            }

            destinationAdaxesWebUITypeConfiguration.Enabled = adaxesWebUITypeConfiguration.Enabled;
            destinationAdaxesWebUITypeConfiguration.SignInAutoLogonSettings = signInAutoLogonSettings;
            destinationAdaxesWebUITypeConfiguration.SignInBruteForceProtectionSettings = adaxesWebUITypeConfiguration.SignInBruteForceProtectionSettings;
            destinationAdaxesWebUITypeConfiguration.SignInUsernameSettings = adaxesWebUITypeConfiguration.SignInUsernameSettings;
            destinationAdaxesWebUITypeConfiguration.SignInPageCustomizationSettings = adaxesWebUITypeConfiguration.SignInPageCustomizationSettings;
            destinationAdaxesWebUITypeConfiguration.AccessControlForWebServers = adaxesWebUITypeConfiguration.AccessControlForWebServers;
            destinationAdaxesWebUITypeConfiguration.DesignLogoSettings = adaxesWebUITypeConfiguration.DesignLogoSettings;
            destinationAdaxesWebUITypeConfiguration.DesignFaviconSettings = adaxesWebUITypeConfiguration.DesignFaviconSettings;
            destinationAdaxesWebUITypeConfiguration.DesignColorsSettings = adaxesWebUITypeConfiguration.DesignColorsSettings;
            destinationAdaxesWebUITypeConfiguration.HelpSupportLinkSettings = adaxesWebUITypeConfiguration.HelpSupportLinkSettings;
            destinationAdaxesWebUITypeConfiguration.AdvancedParameters = adaxesWebUITypeConfiguration.AdvancedParameters;
            // Copying this id means a snapshot taken from the destination reports the source's
            // initial built-in configuration id.
            destinationAdaxesWebUITypeConfiguration.InitialBuiltInConfigurationId = adaxesWebUITypeConfiguration.InitialBuiltInConfigurationId;

            // Translations go through the GetTranslations and SetTranslations methods, not through
            // a property assignment.
            destinationAdaxesWebUITypeConfiguration.SetTranslations(adaxesWebUITypeConfiguration.GetTranslations());

            destinationAdaxesWebUITypeConfiguration.Priority = adaxesWebUITypeConfiguration.Priority;
            destinationAdaxesWebUITypeConfiguration.AccessControlForUsers = adaxesWebUITypeConfiguration.AccessControlForUsers;

            destinationAdaxesWebUITypeConfiguration.ComponentsSettings = adaxesWebUITypeConfiguration.ComponentsSettings;

            destinationAdaxesWebUITypeConfiguration.BrowsingAccountPasswordStatusSettings = adaxesWebUITypeConfiguration.BrowsingAccountPasswordStatusSettings;
            destinationAdaxesWebUITypeConfiguration.BrowsingUserImagesSettings = adaxesWebUITypeConfiguration.BrowsingUserImagesSettings;
            destinationAdaxesWebUITypeConfiguration.BrowsingColumnsSettings = adaxesWebUITypeConfiguration.BrowsingColumnsSettings;
            destinationAdaxesWebUITypeConfiguration.BrowsingNavigationSettings = adaxesWebUITypeConfiguration.BrowsingNavigationSettings;
            destinationAdaxesWebUITypeConfiguration.BrowsingFilterOptionsSettings = adaxesWebUITypeConfiguration.BrowsingFilterOptionsSettings;
            
            destinationAdaxesWebUITypeConfiguration.ManagementFormsViewsSettings = adaxesWebUITypeConfiguration.ManagementFormsViewsSettings;
            destinationAdaxesWebUITypeConfiguration.ManagementOperationsSettings = adaxesWebUITypeConfiguration.ManagementOperationsSettings;
            destinationAdaxesWebUITypeConfiguration.ManagementExecutionLogSettings = adaxesWebUITypeConfiguration.ManagementExecutionLogSettings;

            destinationAdaxesWebUITypeConfiguration.ReportsEnabled = adaxesWebUITypeConfiguration.ReportsEnabled;
            destinationAdaxesWebUITypeConfiguration.ReportsSettings = adaxesWebUITypeConfiguration.ReportsSettings;

            destinationAdaxesWebUITypeConfiguration.SearchEnabled = adaxesWebUITypeConfiguration.SearchEnabled;
            destinationAdaxesWebUITypeConfiguration.SearchSettings = adaxesWebUITypeConfiguration.SearchSettings;

            destinationAdaxesWebUITypeConfiguration.HomePageEnabled = adaxesWebUITypeConfiguration.HomePageEnabled;
            destinationAdaxesWebUITypeConfiguration.SignInUseCommonSettingsEnabled = adaxesWebUITypeConfiguration.SignInUseCommonSettingsEnabled;

            destinationAdaxesWebUITypeConfiguration.HomePageHeaderSettings = adaxesWebUITypeConfiguration.HomePageHeaderSettings;
            destinationAdaxesWebUITypeConfiguration.HomePageContentSettings = adaxesWebUITypeConfiguration.HomePageContentSettings;
            destinationAdaxesWebUITypeConfiguration.HomePageCardsSettings = adaxesWebUITypeConfiguration.HomePageCardsSettings;
            destinationAdaxesWebUITypeConfiguration.HomePageChartsSettings = adaxesWebUITypeConfiguration.HomePageChartsSettings;

            destinationAdaxesWebUITypeConfiguration.ActionsSettings = adaxesWebUITypeConfiguration.ActionsSettings;

            destinationAdaxesWebUITypeConfiguration.PageFooterSettings = adaxesWebUITypeConfiguration.PageFooterSettings;

            // The version-2 and version-3 steps share one try. If the version-2 cast or copy
            // fails, the design theme is not copied either; if only the version-3 step fails, the
            // mouseover popup settings have already been copied. Every exception is discarded, so
            // CopyTo returns normally either way.
            try
            {
                var destAdmWebUITypeConfiguration2 = (IAdmWebUITypeConfiguration2)destinationAdaxesWebUITypeConfiguration;
                var admWebUITypeConfiguration2 = (IAdmWebUITypeConfiguration2)adaxesWebUITypeConfiguration;

                destAdmWebUITypeConfiguration2.MouseoverPopupSettings = admWebUITypeConfiguration2.MouseoverPopupSettings;

                var destAdmWebUITypeConfiguration3 = (IAdmWebUITypeConfiguration3)destinationAdaxesWebUITypeConfiguration;
                var admWebUITypeConfiguration3 = (IAdmWebUITypeConfiguration3)adaxesWebUITypeConfiguration;

                destAdmWebUITypeConfiguration3.DesignThemeSettings = admWebUITypeConfiguration3.DesignThemeSettings;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region WebUIConfiguration<IAdmWebUITypeConfiguration>

        /// <summary>
        /// Reports to the base class which kind of web interface configuration this wrapper holds.
        /// </summary>
        public override WebUIConfigurationType ConfigurationType
        {
            get
            {
                return WebUIConfigurationType.WebUIType;
            }
        }

        /// <summary>
        /// Base-class entry point; returns exactly what GetSnapshot returns, tracing included.
        /// </summary>
        public override WebUIConfigurationSnapshot ReadSnapshot()
        {
            return GetSnapshot();
        }

        /// <summary>
        /// Adds this type's root values and sections to the base parameters. The same Create
        /// helpers back the public property getters, so both views of a section come from the same
        /// conversion code.
        /// </summary>
        protected override WebUIConfigurationParameters ReadConfigurationParameters()
        {
            // The cast holds only when the base returns a WebUITypeConfigurationParameters, which
            // is the type CreateConfigurationParametersHolder below produces.
            var ret = (WebUITypeConfigurationParameters)base.ReadConfigurationParameters();
            var adaptee = this.Adaptee;

            // DisplayName and Priority are read through this wrapper's own properties; the other
            // root flags are read from the adaptee directly.
            ret.DisplayName = this.DisplayName;
            ret.Priority = this.Priority;
            ret.ReportsEnabled = adaptee.ReportsEnabled;

            ret.SearchEnabled = adaptee.SearchEnabled;
            ret.HomePageEnabled = adaptee.HomePageEnabled;
            ret.SignInUseCommonSettingsEnabled = adaptee.SignInUseCommonSettingsEnabled;

            ret.PageFooterSettings = CreatePageFooterSettings(adaptee.PageFooterSettings);

            ret.BrowsingAccountPasswordStatusSettings = CreateBrowsingAccountPasswordStatusSettings(adaptee.BrowsingAccountPasswordStatusSettings);
            ret.BrowsingUserImagesSettings = CreateBrowsingUserImagesSettings(adaptee.BrowsingUserImagesSettings);
            ret.ManagementExecutionLogSettings = CreateManagementExecutionLogSettings(adaptee.ManagementExecutionLogSettings);
            ret.BrowsingNavigationSettings = CreateBrowsingNavigationSettings(adaptee.BrowsingNavigationSettings);
            
            ret.HomePageHeaderSettings = CreateHomePageHeaderSettings(adaptee.HomePageHeaderSettings);
            ret.HomePageContentSettings = CreateHomePageContentSettings(adaptee.HomePageContentSettings);
            ret.HomePageChartsSettings = CreateHomepageChartsSettings(adaptee.HomePageChartsSettings);

            ret.ReportsSettings = CreateReportsSettings(adaptee.ReportsSettings);

            ret.SearchSettings = CreateSearchSettings(adaptee.SearchSettings);

            // The mouseover popup and design theme helpers receive the whole adaptee instead of a
            // sub-object.
            ret.MouseoverPopupSettings = CreateMouseoverPopupSettings(adaptee);

            ret.DesignThemeSettings = CreateDesignThemeSettings(adaptee);

            return ret;
        }

        /// <summary>
        /// Produces the concrete parameters type that this class casts to when reading.
        /// </summary>
        protected override WebUIConfigurationParameters CreateConfigurationParametersHolder()
        {
            return new WebUITypeConfigurationParameters();
        }

        #endregion

        /// <summary>
        /// The four Adm values are passed by position: enabled flag, display status, account
        /// expiration days and password expiration days, so the order has to follow the
        /// constructor's parameters.
        /// </summary>
        private static BrowsingAccountPasswordStatusSettings CreateBrowsingAccountPasswordStatusSettings(IAdmWebUIBrowsingAccountPasswordStatusSettings admSettings)
        {
            return new BrowsingAccountPasswordStatusSettings(
                admSettings.DisplayStatusEnabled,
                admSettings.DisplayStatus,
                admSettings.AccountExpirationAfterDays,
                admSettings.PasswordExpirationAfterDays);
        }

        private static BrowsingUserImagesSettings CreateBrowsingUserImagesSettings(IAdmWebUIBrowsingUserImagesSettings admSettings)
        {
            return new BrowsingUserImagesSettings(
                admSettings.DisplayInGridEnabled,
                admSettings.CustomUserImagePropertyEnabled,
                admSettings.CustomUserImageProperty);
        }

        /// <summary>
        /// Converts the Adm charts in index order. Report arguments come from reportConvert when
        /// the Adm chart has them; otherwise a default ReportArguments of three nulls, false and
        /// true is used. A chart is kept only if its ReportId parses as a Guid: for three charts
        /// where the second has ReportId "abc", the result holds the first and the third, in that
        /// order. The section's Enabled flag is kept in every case.
        /// </summary>
        private HomePageChartsSettings CreateHomepageChartsSettings(IAdmWebUIHomePageChartsSettings admSettings)
        {
            IAdmWebUIHomePageChartItemsCollection admCharts = admSettings.Charts;
            int chartCount = admCharts.Count;

            // The Adm count is used as the capacity; it is an upper bound, because charts can be
            // skipped.
            var charts = new List<HomePageChartItem>(chartCount);
            for (int i = 0; i < chartCount; ++i)
            {
                IAdmWebUIHomePageChartItem admChart = admCharts.GetItem(i);

                ReportArguments reportArguments;
                IAdmReportArguments admArguments = admChart.ReportArguments;
                if (admArguments != null)
                {
                    // The true argument is passed the same way for report content items.
                    reportArguments = reportConvert.FromRawArguments(admArguments, true);
                }
                else
                {
                    reportArguments = new ReportArguments(null, null, null, false, true);
                }

                Guid reportId;
                if (Guid.TryParse(admChart.ReportId, out reportId))
                {
                    charts.Add(new HomePageChartItem(admChart.Id, admChart.Title, reportId, admChart.Enabled, reportArguments, admChart.ForceUseTotalCountChart));
                }
            }

            return new HomePageChartsSettings(admSettings.Enabled, charts.ToArray());
        }

        /// <summary>
        /// Only TopLevelNode needs converting, through Context.AdsiConvert; the other values are
        /// flags passed in constructor order.
        /// </summary>
        private BrowsingNavigationSettings CreateBrowsingNavigationSettings(IAdmWebUIBrowsingNavigationSettings admSettings)
        {
            var topLevelNode = Context.AdsiConvert.ToDirectoryObjectReference(admSettings.TopLevelNode);

            return new BrowsingNavigationSettings(
                admSettings.BrowseDialogEnabled,
                admSettings.BrowseDialogInADSearchEnabled,
                admSettings.BrowseDialogInSelectObjectEnabled,
                admSettings.BrowseDialogInMainMenuEnabled,
                admSettings.BrowseDialogInMainMenuDisplayADNodeEnabled,
                admSettings.BrowseDialogInMainMenuDisplayBUNodeEnabled,
                topLevelNode,
                admSettings.ADPathsEnabled,
                admSettings.ADPathsInObjectViewEnabled,
                admSettings.ADPathsInMouseoverHintEnabled,
                admSettings.ADPathsInAutocompleteItemsEnabled);
        }

        /// <summary>
        /// Walks the Adm items by index and keeps every non-null result. Only the report overload
        /// returns null, when its ReportId is not a Guid, so such items are missing from the read
        /// result, and writing that result back removes them from the Adm collection.
        /// </summary>
        private HomePageContentSettings CreateHomePageContentSettings(IAdmWebUIHomePageContentSettings admSettings)
        {
            IAdmWebUIHomePageContentItemsCollection admContentItems = admSettings.ContentItems;

            int itemCount = admContentItems.Count;

            var contentItems = new List<HomePageContentItem>();
            for (int i = 0; i < itemCount; i++)
            {
                // The dispatcher chooses the conversion from the item's content type.
                HomePageContentItem contentItem = CreateWebUIContentItem(admContentItems.GetItem(i));
                if (contentItem != null)
                {
                    contentItems.Add(contentItem);
                }
            }

            return new HomePageContentSettings(contentItems.ToArray());
        }

        private static HomePageHeaderSettings CreateHomePageHeaderSettings(IAdmWebUIHomePageHeaderSettings admSettings)
        {
            return new HomePageHeaderSettings(admSettings.DisplayUserInfoEnabled);
        }

        private static ManagementExecutionLogSettings CreateManagementExecutionLogSettings(IAdmWebUIManagementExecutionLogSettings admSettings)
        {
            return new ManagementExecutionLogSettings(admSettings.ExecutionLogDisplayMode, admSettings.ExecutionLogExpandMode);
        }

        private static PageFooterSettings CreatePageFooterSettings(IAdmWebUIPageFooterSettings admSettings)
        {
            return new PageFooterSettings(admSettings.CustomFooterEnabled, admSettings.CustomFooterHtml);
        }

        /// <summary>
        /// Switches on ContentType. Each cast selects the matching type-specific overload at
        /// compile time; passing the item without a cast would resolve back to this same method. A
        /// cast throws InvalidCastException if the object does not implement the interface its
        /// ContentType names. Any type without a case becomes an UnknownHomePageContentItem that
        /// keeps Id, Title and Enabled.
        /// </summary>
        private HomePageContentItem CreateWebUIContentItem(IAdmWebUIHomePageContentItem admContentItem)
        {
            switch (admContentItem.ContentType)
            {
                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY:
                    return CreateWebUIContentItem((IAdmWebUIActiveDirectoryHomePageContentItem)admContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_BUSINESSUNITS:
                    return CreateWebUIContentItem((IAdmWebUIBusinessUnitsHomePageContentItem)admContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_REPORT:
                    return CreateWebUIContentItem((IAdmWebUIReportHomePageContentItem)admContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MANAGEDDOMAINS:
                    return CreateWebUIContentItem((IAdmWebUIManagedDomainsHomePageContentItem)admContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYTEAM:
                    return CreateWebUIContentItem((IAdmWebUIMyTeamHomePageContentItem)admContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYDEPARTMENT:
                    return CreateWebUIContentItem((IAdmWebUIMyDepartmentHomePageContentItem)admContentItem);

                case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYMANAGEDOBJECTS:
                    return CreateWebUIContentItem((IAdmWebUIMyManagedObjectsHomePageContentItem)admContentItem);

                default:
                    return new UnknownHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled);
            }
        }

        /// <summary>
        /// Handles arguments the same way as charts: converted when the Adm item has them,
        /// otherwise the default ReportArguments. The conversion runs before the ReportId check, so
        /// an item with a non-Guid ReportId is still converted before null is returned.
        /// </summary>
        private HomePageContentItem CreateWebUIContentItem(IAdmWebUIReportHomePageContentItem admContentItem)
        {
            ReportArguments reportArguments;
            IAdmReportArguments admArguments = admContentItem.ReportArguments;
            if (admArguments != null)
            {
                reportArguments = reportConvert.FromRawArguments(admArguments, true);
            }
            else
            {
                reportArguments = new ReportArguments(null, null, null, false, true);
            }

            Guid reportId;
            if (!Guid.TryParse(admContentItem.ReportId, out reportId))
            {
                return null;
            }

            return new ReportHomePageContentItem(admContentItem.Id, admContentItem.Title, admContentItem.Enabled, reportId, reportArguments);
        }

        /// <summary>
        /// Business units items carry a page size as well as the common Id, Title and Enabled.
        /// </summary>
        private static HomePageContentItem CreateWebUIContentItem(IAdmWebUIBusinessUnitsHomePageContentItem admContentItem)
        {
            return new BusinessUnitsHomePageContentItem(
                admContentItem.Id,
                admContentItem.Title,
                admContentItem.Enabled,
                admContentItem.PageSize);
        }

        /// <summary>
        /// This overload and the three after it carry only the common Id, Title and Enabled.
        /// </summary>
        private static HomePageContentItem CreateWebUIContentItem(IAdmWebUIManagedDomainsHomePageContentItem admContentItem)
        {
            return new ManagedDomainsHomePageContentItem(
                admContentItem.Id,
                admContentItem.Title,
                admContentItem.Enabled);
        }

        private static HomePageContentItem CreateWebUIContentItem(IAdmWebUIMyTeamHomePageContentItem admContentItem)
        {
            return new MyTeamHomePageContentItem(
                admContentItem.Id,
                admContentItem.Title,
                admContentItem.Enabled);
        }

        private static HomePageContentItem CreateWebUIContentItem(IAdmWebUIMyDepartmentHomePageContentItem admContentItem)
        {
            return new MyDepartmentHomePageContentItem(
                admContentItem.Id,
                admContentItem.Title,
                admContentItem.Enabled);
        }

        private static HomePageContentItem CreateWebUIContentItem(IAdmWebUIMyManagedObjectsHomePageContentItem admContentItem)
        {
            return new MyManagedObjectsHomePageContentItem(
                admContentItem.Id,
                admContentItem.Title,
                admContentItem.Enabled);
        }

        /// <summary>
        /// Converts each object item by index into an array sized to the Adm count, then adds the
        /// page size; an empty Adm collection gives an empty array.
        /// </summary>
        private HomePageContentItem CreateWebUIContentItem(IAdmWebUIActiveDirectoryHomePageContentItem admContentItem)
        {
            IAdmWebUIActiveDirectoryObjectItemsCollection admContentItems = admContentItem.Items;

            int itemCount = admContentItems.Count;

            var items = new ActiveDirectoryObjectItem[itemCount];
            for (int i = 0; i < itemCount; i++)
            {
                items[i] = CreatActiveDirectoryObjectItem(admContentItems.GetItem(i));
            }

            return new ActiveDirectoryHomePageContentItem(
                admContentItem.Id,
                admContentItem.Title,
                admContentItem.Enabled,
                items,
                admContentItem.PageSize);
        }

        /// <summary>
        /// Pairs the object reference, converted through Context.AdsiConvert, with the scope enum
        /// as it is.
        /// </summary>
        private ActiveDirectoryObjectItem CreatActiveDirectoryObjectItem(IAdmWebUIActiveDirectoryObjectItem admItem)
        {
            DirectoryObjectReference reference = Context.AdsiConvert.ToDirectoryObjectReference(admItem.ObjectReference);
            ADM_WEBUI_ADOBJECTSCOPE_ENUM scope = admItem.Scope;
            return new ActiveDirectoryObjectItem(reference, scope);
        }

        /// <summary>
        /// Looks up the well-known Reports object through Context.DirectoryObjectProvider only on
        /// the first call and keeps it as IReportQueries; later calls reuse the field. Both callers
        /// wrap the lookup and the argument conversion in a catch for
        /// DirectoryObjectNotFoundException.
        /// </summary>
        private IReport GetReport(Guid reportId)
        {
            if (reportQueries == null)
            {
                reportQueries = Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.Reports).As<IReportQueries>();
            }

            return reportQueries.GetReport(reportId);
        }

        /// <summary>
        /// Writes the base part first, then this type's sections in a fixed order against one
        /// adaptee reference. A null section leaves the Adm side unchanged, and root values use
        /// null or HasValue in the same way. The mouseover popup and design theme writers run last
        /// and can throw NotSupportedException after the earlier sections are already on the
        /// adaptee.
        /// </summary>
        protected void WriteConfigurationParameters(WebUITypeConfigurationParameters parameters)
        {
            base.WriteConfigurationParameters(parameters);

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            var adaptee = this.Adaptee;
            WriteRootProperties(adaptee, parameters);
            WritePageFooterSettings(adaptee, parameters);
            WriteBrowsingNavigationSettings(adaptee, parameters);
            WriteBrowsingAccountPasswordStatusSettings(adaptee, parameters);
            WriteBrowsingUserImagesSettings(adaptee, parameters);
            WriteHomePageHeaderSettings(adaptee, parameters);
            WriteHomePageContentSettings(adaptee, parameters);
            WriteHomePageChartsSettings(adaptee, parameters);
            WriteManagementExecutionLogSettings(adaptee, parameters);
            WriteReportsSettings(adaptee, parameters);
            WriteSearchSettings(adaptee, parameters);
            WriteMouseoverPopupSettings(adaptee, parameters);
            WriteDesignThemeSettings(adaptee, parameters);
        }

        /// <summary>
        /// Reads the current Adm header settings, changes the single flag and assigns the object
        /// back to the configuration; a null section returns without touching the adaptee. Most
        /// section writers below follow this read, edit and assign pattern.
        /// </summary>
        private static void WriteHomePageHeaderSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            HomePageHeaderSettings homePageHeaderSettings = parameters.HomePageHeaderSettings;

            if (homePageHeaderSettings == null)
            {
                return;
            }

            IAdmWebUIHomePageHeaderSettings admHomePageHeaderSettings = admConfiguration.HomePageHeaderSettings;
            admHomePageHeaderSettings.DisplayUserInfoEnabled = homePageHeaderSettings.DisplayUserInfoEnabled;

            admConfiguration.HomePageHeaderSettings = admHomePageHeaderSettings;
        }

        /// <summary>
        /// The Id lookup is built from the existing Adm items before WriteHomePageContentItems
        /// clears the collection; once the collection is cleared, those items could not be found
        /// for reuse.
        /// </summary>
        private void WriteHomePageContentSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            HomePageContentSettings homePageContentSettings = parameters.HomePageContentSettings;

            if (homePageContentSettings == null)
            {
                return;
            }

            IAdmWebUIHomePageContentSettings admHomePageContentSettings = admConfiguration.HomePageContentSettings;

            Dictionary<string, IAdmWebUIHomePageContentItem> allHomePageContentItems = GetAllHomePageContentItems(admHomePageContentSettings.ContentItems);

            WriteHomePageContentItems(admHomePageContentSettings.ContentItems, homePageContentSettings.ContentItems, allHomePageContentItems);

            admConfiguration.HomePageContentSettings = admHomePageContentSettings;
        }

        /// <summary>
        /// Maps each existing item by Id. Dictionary.Add throws ArgumentException when two Adm
        /// items share an Id and ArgumentNullException for a null Id, and either one stops the
        /// write before the collection is cleared.
        /// </summary>
        private static Dictionary<string, IAdmWebUIHomePageContentItem> GetAllHomePageContentItems(IAdmWebUIHomePageContentItemsCollection admContentItems)
        {
            var result = new Dictionary<string, IAdmWebUIHomePageContentItem>(admContentItems.Count);
            foreach (IAdmWebUIHomePageContentItem admItem in admContentItems)
            {
                result.Add(admItem.Id, admItem);
            }

            return result;
        }

        /// <summary>
        /// Replaces the Adm collection with the incoming items, in their given order. An item whose
        /// Id matches an existing Adm item reuses that object, keeping any Adm data this code does
        /// not write; a null or unmatched Id gets a new object from Create. For example, with
        /// existing Ids A and B and incoming B followed by an item with a null Id, the result is
        /// the old B and then a new item, and A is gone.
        /// </summary>
        private void WriteHomePageContentItems(
            IAdmWebUIHomePageContentItemsCollection admContentItems,
            ReadOnlyCollection<HomePageContentItem> contentItems,
            Dictionary<string, IAdmWebUIHomePageContentItem> allHomePageContentItems)
        {
            // Cleared before the loop, so if an exception is thrown partway, the collection holds
            // only the items added up to that point.
            admContentItems.Clear();

            foreach (HomePageContentItem item in contentItems)
            {
                IAdmWebUIHomePageContentItem admItem;
                try
                {
                    // Create throwing ArgumentOutOfRangeException is caught and turned into the
                    // NotSupportedException below. A reused item is later cast by
                    // item.ContentType, so if its stored type differs from the incoming one, that
                    // cast throws InvalidCastException.
                    if (item.Id == null || !allHomePageContentItems.TryGetValue(item.Id, out admItem))
                    {
                        admItem = admContentItems.Create(item.ContentType);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    admItem = null;
                }

                if (admItem == null)
                {
                    // Now we cannot save configuration with unknown elements.
                    throw new NotSupportedException();
                }

                // Enabled and Title are common to every type; the switch then writes the fields
                // specific to a type.
                admItem.Enabled = item.Enabled;
                admItem.Title = item.Title;

                switch (item.ContentType)
                {
                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY:
                        WriteHomePageContentItem((IAdmWebUIActiveDirectoryHomePageContentItem)admItem, (ActiveDirectoryHomePageContentItem)item);
                        break;

                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_BUSINESSUNITS:
                        WriteHomePageContentItem((IAdmWebUIBusinessUnitsHomePageContentItem)admItem, (BusinessUnitsHomePageContentItem)item);
                        break;

                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_REPORT:
                        WriteHomePageContentItem((IAdmWebUIReportHomePageContentItem)admItem, (ReportHomePageContentItem)item);
                        break;

                    // These types have no fields beyond Enabled and Title, so nothing more is
                    // written; an item of unknown type that got this far is added back with only
                    // those two values updated.
                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_UNKNOWN:
                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MANAGEDDOMAINS:
                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYTEAM:
                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYDEPARTMENT:
                    case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYMANAGEDOBJECTS:
                        break;

                    // Any other content type throws here, after the collection has already been
                    // cleared.
                    default:
                        throw new NotSupportedException();
                }

                admContentItems.Add(admItem);
            }
        }

        /// <summary>
        /// The ReportId is stored in Guid "D" format: 32 hex digits in hyphenated 8-4-4-4-12
        /// groups, 36 characters. The arguments need the report's configuration; if that path ends
        /// in DirectoryObjectNotFoundException, ReportArguments is not assigned, so a reused item
        /// keeps its old arguments and a new one gets none from this code.
        /// </summary>
        private void WriteHomePageContentItem(IAdmWebUIReportHomePageContentItem admItem, ReportHomePageContentItem item)
        {
            admItem.ReportId = item.ReportId.ToString("D", CultureInfo.InvariantCulture);
            try
            {
                var report = GetReport(item.ReportId);
                admItem.ReportArguments = reportConvert.ToRawArguments(item.ReportArguments, report.GetConfiguration());
            }
            catch (DirectoryObjectNotFoundException)
            {
            }
        }

        private static void WriteHomePageContentItem(IAdmWebUIBusinessUnitsHomePageContentItem admItem, BusinessUnitsHomePageContentItem item)
        {
            admItem.PageSize = item.PageSize;
        }

        /// <summary>
        /// Rewrites the object list as a whole, then sets the page size.
        /// </summary>
        private void WriteHomePageContentItem(IAdmWebUIActiveDirectoryHomePageContentItem admItem, ActiveDirectoryHomePageContentItem item)
        {
            WriteActiveDirectoryHomePageContentItemsCollection(admItem.Items, item.Items);
            admItem.PageSize = item.PageSize;
        }

        /// <summary>
        /// Clears the collection and creates a fresh Adm item for each incoming object, so no
        /// previous Adm item survives; the order follows the incoming collection. References go
        /// through Context.AdsiConvert and the cast to IAdmObjectReference.
        /// </summary>
        private void WriteActiveDirectoryHomePageContentItemsCollection(
            IAdmWebUIActiveDirectoryObjectItemsCollection admCollection,
            ReadOnlyCollection<ActiveDirectoryObjectItem> collection)
        {
            admCollection.Clear();

            foreach (ActiveDirectoryObjectItem item in collection)
            {
                IAdmWebUIActiveDirectoryObjectItem admItem = admCollection.Create();
                admItem.ObjectReference = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(item.ObjectReference);
                admItem.Scope = item.Scope;
                admCollection.Add(admItem);
            }
        }

        /// <summary>
        /// Uses the same reuse-by-Id scheme as content items, but an unmatched Id never throws, it
        /// just creates a new chart, and an empty Id is treated like a null one. The lookup is
        /// built before Clear, so duplicate Adm chart Ids make Dictionary.Add throw before anything
        /// is cleared.
        /// </summary>
        private void WriteHomePageChartsSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            HomePageChartsSettings homePageChartsSettings = parameters.HomePageChartsSettings;
            if (homePageChartsSettings == null)
            {
                return;
            }

            IAdmWebUIHomePageChartsSettings admHomePageChartsSettings = admConfiguration.HomePageChartsSettings;
            admHomePageChartsSettings.Enabled = homePageChartsSettings.Enabled;

            var admChartItems = new Dictionary<string, IAdmWebUIHomePageChartItem>(admHomePageChartsSettings.Charts.Count);
            foreach (IAdmWebUIHomePageChartItem admChartItem in admHomePageChartsSettings.Charts)
            {
                admChartItems.Add(admChartItem.Id, admChartItem);
            }

            admHomePageChartsSettings.Charts.Clear();
            foreach (HomePageChartItem chart in homePageChartsSettings.Charts)
            {
                IAdmWebUIHomePageChartItem admItem = null;
                if (!string.IsNullOrEmpty(chart.Id))
                {
                    admChartItems.TryGetValue(chart.Id, out admItem);
                }

                if (admItem == null)
                {
                    admItem = admHomePageChartsSettings.Charts.Create();
                }

                admItem.Enabled = chart.Enabled;
                admItem.Title = chart.Title;
                // Same "D" format as the ReportId of report content items.
                admItem.ReportId = chart.ReportId.ToString("D", CultureInfo.InvariantCulture);

                admItem.ForceUseTotalCountChart = chart.ForceUseTotalCountChart;

                // If the report is not found, a reused chart keeps its previous ReportArguments
                // and a new chart has none set here; in both cases the chart is still added.
                try
                {
                    var report = GetReport(chart.ReportId);
                    admItem.ReportArguments = reportConvert.ToRawArguments(chart.ReportArguments, report.GetConfiguration());
                }
                catch (DirectoryObjectNotFoundException)
                {
                }

                admHomePageChartsSettings.Charts.Add(admItem);
            }

            admConfiguration.HomePageChartsSettings = admHomePageChartsSettings;
        }

        /// <summary>
        /// Every flag is overwritten, and TopLevelNode is converted back to an Adm reference
        /// through Context.AdsiConvert, the reverse of the conversion used when reading.
        /// </summary>
        private void WriteBrowsingNavigationSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            BrowsingNavigationSettings browsingNavigationSettings = parameters.BrowsingNavigationSettings;

            if (browsingNavigationSettings == null)
            {
                return;
            }

            IAdmWebUIBrowsingNavigationSettings admBrowsingNavigationSettings = admConfiguration.BrowsingNavigationSettings;
            admBrowsingNavigationSettings.BrowseDialogEnabled = browsingNavigationSettings.BrowseDialogEnabled;
            admBrowsingNavigationSettings.BrowseDialogInADSearchEnabled = browsingNavigationSettings.BrowseDialogInADSearchEnabled;
            admBrowsingNavigationSettings.BrowseDialogInSelectObjectEnabled = browsingNavigationSettings.BrowseDialogInSelectObjectEnabled;
            admBrowsingNavigationSettings.BrowseDialogInMainMenuEnabled = browsingNavigationSettings.BrowseDialogInMainMenuEnabled;
            admBrowsingNavigationSettings.BrowseDialogInMainMenuDisplayADNodeEnabled = browsingNavigationSettings.BrowseDialogInMainMenuDisplayADNodeEnabled;
            admBrowsingNavigationSettings.BrowseDialogInMainMenuDisplayBUNodeEnabled = browsingNavigationSettings.BrowseDialogInMainMenuDisplayBUNodeEnabled;
            admBrowsingNavigationSettings.TopLevelNode = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(browsingNavigationSettings.TopLevelNode);
            admBrowsingNavigationSettings.ADPathsEnabled = browsingNavigationSettings.ADPathsEnabled;
            admBrowsingNavigationSettings.ADPathsInObjectViewEnabled = browsingNavigationSettings.ADPathsInObjectViewEnabled;
            admBrowsingNavigationSettings.ADPathsInMouseoverHintEnabled = browsingNavigationSettings.ADPathsInMouseoverHintEnabled;
            admBrowsingNavigationSettings.ADPathsInAutocompleteItemsEnabled = browsingNavigationSettings.ADPathsInAutocompleteItemsEnabled;

            admConfiguration.BrowsingNavigationSettings = admBrowsingNavigationSettings;
        }

        /// <summary>
        /// Overwrites all four values that CreateBrowsingAccountPasswordStatusSettings reads, so
        /// writing back an unchanged read leaves them as they were.
        /// </summary>
        private static void WriteBrowsingAccountPasswordStatusSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            BrowsingAccountPasswordStatusSettings settings = parameters.BrowsingAccountPasswordStatusSettings;

            if (settings == null)
            {
                return;
            }

            IAdmWebUIBrowsingAccountPasswordStatusSettings admSettings = admConfiguration.BrowsingAccountPasswordStatusSettings;
            admSettings.DisplayStatusEnabled = settings.DisplayStatusEnabled;
            admSettings.DisplayStatus = settings.DisplayStatus;
            admSettings.AccountExpirationAfterDays = settings.AccountExpirationAfterDays;
            admSettings.PasswordExpirationAfterDays = settings.PasswordExpirationAfterDays;
            admConfiguration.BrowsingAccountPasswordStatusSettings = admSettings;
        }

        /// <summary>
        /// Here admSettings holds the web-side section and destAdmSettings holds the Adm object
        /// being edited.
        /// </summary>
        private static void WriteBrowsingUserImagesSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            BrowsingUserImagesSettings admSettings = parameters.BrowsingUserImagesSettings;

            if (admSettings == null)
            {
                return;
            }

            IAdmWebUIBrowsingUserImagesSettings destAdmSettings = admConfiguration.BrowsingUserImagesSettings;
            destAdmSettings.DisplayInGridEnabled = admSettings.DisplayInGridEnabled;
            destAdmSettings.CustomUserImagePropertyEnabled = admSettings.CustomUserImagePropertyEnabled;
            destAdmSettings.CustomUserImageProperty = admSettings.CustomUserImageProperty;
            admConfiguration.BrowsingUserImagesSettings = destAdmSettings;
        }

        /// <summary>
        /// The enabled flag and the footer HTML are always written together; the HTML is stored as
        /// given.
        /// </summary>
        private static void WritePageFooterSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            PageFooterSettings pageFooterSettings = parameters.PageFooterSettings;

            if (pageFooterSettings == null)
            {
                return;
            }

            IAdmWebUIPageFooterSettings admPageFooterSettings = admConfiguration.PageFooterSettings;
            admPageFooterSettings.CustomFooterEnabled = pageFooterSettings.CustomFooterEnabled;
            admPageFooterSettings.CustomFooterHtml = pageFooterSettings.CustomFooterHtml;
            admConfiguration.PageFooterSettings = admPageFooterSettings;
        }

        /// <summary>
        /// Each root value is optional: a null DisplayName, or a nullable value without a value,
        /// leaves that Adm property unchanged. For example, parameters with only Priority set to 5
        /// change Priority and nothing else here.
        /// </summary>
        private static void WriteRootProperties(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            if (parameters.DisplayName != null)
            {
                admConfiguration.DisplayName = parameters.DisplayName;
            }

            if (parameters.Priority.HasValue)
            {
                admConfiguration.Priority = parameters.Priority.Value;
            }

            if (parameters.ReportsEnabled.HasValue)
            {
                admConfiguration.ReportsEnabled = parameters.ReportsEnabled.Value;
            }

            if (parameters.SearchEnabled.HasValue)
            {
                admConfiguration.SearchEnabled = parameters.SearchEnabled.Value;
            }

            if (parameters.HomePageEnabled.HasValue)
            {
                admConfiguration.HomePageEnabled = parameters.HomePageEnabled.Value;
            }

            if (parameters.SignInUseCommonSettingsEnabled.HasValue)
            {
                admConfiguration.SignInUseCommonSettingsEnabled = parameters.SignInUseCommonSettingsEnabled.Value;
            }
        }

        /// <summary>
        /// Overwrites the flags and visibility modes, then replaces the specific overview and
        /// report lists with the incoming Guids as strings. Guid.ToString() with no format gives
        /// the same hyphenated "D" form used for ReportId elsewhere. An empty incoming list stores
        /// an empty array, which clears that list.
        /// </summary>
        private static void WriteReportsSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            ReportsSettings reportsSettings = parameters.ReportsSettings;

            if (reportsSettings == null)
            {
                return;
            }

            IAdmWebUIReportsSettings admReportsSettings = admConfiguration.ReportsSettings;
            admReportsSettings.ShowOverviewsEnabled = reportsSettings.ShowOverviewsEnabled;
            admReportsSettings.OverviewVisibilityMode = reportsSettings.OverviewVisibilityMode;
            admReportsSettings.ShowReportsEnabled = reportsSettings.ShowReportsEnabled;
            admReportsSettings.ReportsVisibilityMode = reportsSettings.ReportsVisibilityMode;
            admReportsSettings.ShowScheduledReportsEnabled = reportsSettings.ShowScheduledReportsEnabled;
            admReportsSettings.ShowRecentlyViewedReportsEnabled = reportsSettings.ShowRecentlyViewedReportsEnabled;
            admReportsSettings.SelfSchedulingOfReportsEnabled = reportsSettings.SelfSchedulingOfReportsEnabled;
            admReportsSettings.PinningOfReportsEnabled = reportsSettings.PinningOfReportsEnabled;

            IList<string> specificOverviews = new List<string>();
            foreach (Guid overviewId in reportsSettings.SpecificOverviews)
            {
                specificOverviews.Add(overviewId.ToString());
            }

            admReportsSettings.SpecificOverviews = specificOverviews.ToArray();

            IList<string> specificReports = new List<string>();
            foreach (Guid reportId in reportsSettings.SpecificReports)
            {
                specificReports.Add(reportId.ToString());
            }

            admReportsSettings.SpecificReports = specificReports.ToArray();

            admConfiguration.ReportsSettings = admReportsSettings;
        }

        /// <summary>
        /// Each list is rebuilt from the web values into new Adm value objects and assigned as a
        /// whole. Enumerable.Select and ToArray throw ArgumentNullException for a null source, so
        /// every list in a non-null SearchSettings must be set.
        /// </summary>
        private static void WriteSearchSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            var searchSettings = parameters.SearchSettings;

            if (searchSettings == null)
            {
                return;
            }

            var admSearchSettings = admConfiguration.SearchSettings;
            admSearchSettings.QuickSearchObjectTypes = GetAdmSearchObjectTypes(searchSettings.QuickSearchObjectTypes);
            admSearchSettings.AdvancedSearchObjectTypes = GetAdmSearchObjectTypes(searchSettings.AdvancedSearchObjectTypes);
            admSearchSettings.AdvancedSearchProperties = searchSettings.AdvancedSearchProperties.ToArray();
            admSearchSettings.AlphabeticalSearchObjectTypes = GetAdmSearchObjectTypes(searchSettings.AlphabeticalSearchObjectTypes);
            // Each alphabet becomes an AdmWebUISearchAlphabet built from its language and letters;
            // Cast makes the result an IAdmWebUISearchAlphabet array rather than an array of the
            // concrete class.
            admSearchSettings.AlphabeticalSearchAlphabets = searchSettings.AlphabeticalSearchAlphabets.Select(a =>
            {
                return new AdmWebUISearchAlphabet(a.Language, a.Letters);
            }).Cast<IAdmWebUISearchAlphabet>().ToArray();
            admConfiguration.SearchSettings = admSearchSettings;
        }

        /// <summary>
        /// Maps each search object type to a new AdmWebUISearchObjectType, copying its directory
        /// object types into an array and passing the visibility, default-search, tooltip and
        /// configurator name values by position.
        /// </summary>
        private static IAdmWebUISearchObjectType[] GetAdmSearchObjectTypes(ReadOnlyCollection<SearchObjectType> searchObjectTypes)
        {
            return searchObjectTypes.Select(s =>
            {
                return new AdmWebUISearchObjectType(
                    s.DisplayName, 
                    s.DirectoryObjectTypes.ToArray(), 
                    s.Visible, s.SearchByDefault, s.Tooltip, s.ConfiguratorDisplayName);
            }).Cast<IAdmWebUISearchObjectType>().ToArray();
        }

        /// <summary>
        /// The display mode and the expand mode are overwritten together.
        /// </summary>
        private static void WriteManagementExecutionLogSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            ManagementExecutionLogSettings executionLogSettings = parameters.ManagementExecutionLogSettings;

            if (executionLogSettings == null)
            {
                return;
            }

            IAdmWebUIManagementExecutionLogSettings admExecutionLogSettings = admConfiguration.ManagementExecutionLogSettings;
            admExecutionLogSettings.ExecutionLogDisplayMode = executionLogSettings.ExecutionLogDisplayMode;
            admExecutionLogSettings.ExecutionLogExpandMode = executionLogSettings.ExecutionLogExpandMode;
            admConfiguration.ManagementExecutionLogSettings = admExecutionLogSettings;
        }

        /// <summary>
        /// The cast to IAdmWebUITypeConfiguration2 and the Ping call share one try, so an
        /// InvalidCastException or a failure from the call is rethrown as NotSupportedException.
        /// Its message is formatted with the service's DNS host name, and the original exception is
        /// kept as the inner one. The check runs only when the section is non-null, and by then the
        /// earlier sections are already written to the adaptee.
        /// </summary>
        private void WriteMouseoverPopupSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            MouseoverPopupSettings settings = parameters.MouseoverPopupSettings;

            if (settings == null)
            {
                return;
            }

            IAdmWebUITypeConfiguration2 admConfiguration2;
            IAdmWebUIMouseoverPopupSettings admSettings;
            try
            {
                admConfiguration2 = (IAdmWebUITypeConfiguration2)admConfiguration;
                admConfiguration2.PingIAdmWebUITypeConfiguration2();
            }
            catch (Exception interopException)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, this.Context.Service.DnsHostName), interopException);
            }

            // The same read, edit and assign pattern as the other sections, done through the
            // version-2 interface.
            admSettings = admConfiguration2.MouseoverPopupSettings;

            admSettings.Enabled = settings.Enabled;
            WriteMouseoverPopupObjectTypeSettings(admSettings, settings.Settings);

            admConfiguration2.MouseoverPopupSettings = admSettings;
        }

        /// <summary>
        /// Replaces the whole per-type list with one new entry for each incoming setting, in
        /// incoming order; Adm entries for object types missing from the input are dropped.
        /// ObjectType goes through ExceptionHelper before it is copied. When DisplayAttributes is
        /// null, the attributes of the first current entry with the same ObjectType, compared
        /// ordinally ignoring case, are carried over; for example, an incoming "User" keeps those
        /// stored for "user". With no such entry, the attributes stay null.
        /// </summary>
        private static void WriteMouseoverPopupObjectTypeSettings(IAdmWebUIMouseoverPopupSettings admSettings, ReadOnlyCollection<MouseoverPopupSettingsForObjectType> typePopupSettings)
        {
            List<IAdmWebUIMouseoverPopupSettingsForObjectType> admTypePopupSettings = new List<IAdmWebUIMouseoverPopupSettingsForObjectType>(typePopupSettings.Count);

            foreach (MouseoverPopupSettingsForObjectType typePopupSetting in typePopupSettings)
            {
                IAdmWebUIMouseoverPopupSettingsForObjectType admTypeSetting = new AdmWebUIMouseoverPopupSettingsForObjectType();

                ExceptionHelper.ThrowIfNullOrEmpty(typePopupSetting.ObjectType, "ObjectType");

                admTypeSetting.Enabled = typePopupSetting.Enabled;

                admTypeSetting.ObjectType = typePopupSetting.ObjectType;

                if (typePopupSetting.DisplayAttributes != null)
                {
                    admTypeSetting.DisplayAttributes = typePopupSetting.DisplayAttributes.ToArray();
                }
                else
                {
                    // admSettings.Settings still holds the current entries at this point, because
                    // the new array is assigned only after the loop.
                    var existingAdmTypeSetting = Array.Find(admSettings.Settings, admTypeSetting1 => string.Equals(admTypeSetting1.ObjectType, typePopupSetting.ObjectType, StringComparison.OrdinalIgnoreCase));
                    admTypeSetting.DisplayAttributes = existingAdmTypeSetting != null ? existingAdmTypeSetting.DisplayAttributes : null;
                }

                admTypePopupSettings.Add(admTypeSetting);
            }

            admSettings.Settings = admTypePopupSettings.ToArray();
        }

        /// <summary>
        /// Works like WriteMouseoverPopupSettings but through the version-3 interface and its Ping
        /// call. Only AllowDarkMode is written; the other values on the Adm theme object stay as
        /// they were.
        /// </summary>
        private void WriteDesignThemeSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            var settings = parameters.DesignThemeSettings;

            if (settings == null)
            {
                return;
            }

            IAdmWebUITypeConfiguration3 admConfiguration3;
            IAdmWebUIDesignThemeSettings admSettings;
            try
            {
                admConfiguration3 = (IAdmWebUITypeConfiguration3)admConfiguration;
                admConfiguration3.PingIAdmWebUITypeConfiguration3();
            }
            catch (Exception interopException)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, this.Context.Service.DnsHostName), interopException);
            }

            admSettings = admConfiguration3.DesignThemeSettings;

            admSettings.AllowDarkMode = settings.AllowDarkMode;

            admConfiguration3.DesignThemeSettings = admSettings;
        }
    }
}
