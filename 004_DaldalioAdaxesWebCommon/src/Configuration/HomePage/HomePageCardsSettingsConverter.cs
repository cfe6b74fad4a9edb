/*
 * Converts home page card settings between the service-side configuration interface and the WebUI
 * parameters object, in both directions. Reading builds immutable pane settings objects for the
 * password self-service, change password, my account and multifactor authentication panes. Writing
 * copies each pane's values onto the service object's existing pane settings and then assigns the
 * cards settings back to the target. Two optional extended interfaces are detected at run time by
 * a cast followed by a ping call. When either is missing or its ping fails, reading falls back to
 * false, and writing throws only if an enabled value would need that interface.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Provides a way to convert <see cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration" />
    /// objects to <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" />
    /// via the <see cref="M:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationConverter.ConvertFromAdmConfiguration(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration,Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters)" />,
    /// and <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" /> objects
    /// to type <see cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration" />
    /// via the <see cref="M:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationConverter.ConvertToAdmConfiguration(Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters,Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration)" />.
    /// </summary>
    public class HomePageCardsSettingsConverter : WebUITypeConfigurationConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.HomePage.HomePageCardsSettingsConverter" />
        /// class with the specified converter context.
        /// </summary>
        /// <param name="context">A <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.ConfigurationConverterContext" />
        /// that provides additional context for converting between WebUI configuration objects and
        /// <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" /> objects.</param>
        public HomePageCardsSettingsConverter(ConfigurationConverterContext context)
            : base(context)
        {
        }

        #region Base class overrides

        /// <summary>
        /// Converts the specified <see cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration" />
        /// object to the specified <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" /> object.
        /// </summary>
        /// <param name="source">The <see cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration" /> object to convert.</param>
        /// <param name="target">The <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" /> object to initialize.</param>
        protected override void ConvertFromAdmConfiguration(Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var homePageCardsSettingsObj = source.HomePageCardsSettings;
            // Yields null when the service object lacks the extended cards interface or its ping
            // fails; the multifactor pane below depends on this result.
            var homePageCardsSettings2 = ToCardsSettings2(homePageCardsSettingsObj);
            var passwordSelfServiceSettings = ToPasswordSelfServiceSettings(homePageCardsSettingsObj.PasswordSelfServicePane);

            // Defaults to false so that a service without the extended self-service pane interface
            // still yields a complete settings object.
            var disableDisenroll = false;
            if (passwordSelfServiceSettings != null)
            {
                disableDisenroll = passwordSelfServiceSettings.DisableDisenroll;
            }

            var passwordSelfServicePaneSettings = new PasswordSelfServicePaneSettings(
                homePageCardsSettingsObj.PasswordSelfServicePane.Enabled,
                disableDisenroll);

            var changePasswordPaneSettingsObj = homePageCardsSettingsObj.ChangePasswordPane;
            // The constructor replaces a zero period with a default, so an unset value of 0
            // arrives as 7 and an unset accent value of 0 arrives as 3.
            var changePasswordPaneSettings = new ChangePasswordPaneSettings(
                changePasswordPaneSettingsObj.Enabled,
                changePasswordPaneSettingsObj.TimePeriodOfPasswordExpiration,
                changePasswordPaneSettingsObj.AccentTimePeriodOfPasswordExpiration,
                changePasswordPaneSettingsObj.TimePeriodOfPasswordExpirationEnabled,
                changePasswordPaneSettingsObj.AccentTimePeriodOfPasswordExpirationEnabled);

            var myAccountPaneSettings = new HomePagePaneSettings(homePageCardsSettingsObj.MyAccountPane.Enabled);

            // Without the extended cards interface, the multifactor pane is reported as disabled
            // rather than left null, so every pane in the result is non-null.
            HomePagePaneSettings multifactorAuthenticationPaneSettings = null;
            if (homePageCardsSettings2 != null)
            {
                multifactorAuthenticationPaneSettings = new HomePagePaneSettings(homePageCardsSettings2.MultifactorAuthenticationPane.Enabled);
            }
            else
            {
                multifactorAuthenticationPaneSettings = new HomePagePaneSettings(false);
            }

            target.HomePageCardsSettings = new HomePageCardsSettings(passwordSelfServicePaneSettings,
                changePasswordPaneSettings, myAccountPaneSettings, multifactorAuthenticationPaneSettings);
        }

        /// <summary>
        /// Converts the specified <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" /> object
        /// to the specified <see cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration" /> object.
        /// </summary>
        /// <param name="source">The <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters" /> object to convert.</param>
        /// <param name="target">The <see cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration" /> object to initialize.</param>
        protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var homePageCardsSettings = source.HomePageCardsSettings;
            // With no cards settings in the parameters, the method returns early and the target is
            // left unchanged.
            if (homePageCardsSettings == null)
            {
                return;
            }

            // The existing service settings object is edited in place, so properties not touched
            // below keep their current values.
            var admHomePageCardsSettings = target.HomePageCardsSettings;

            // If any helper below throws, panes written before it have already been changed on
            // this object, and the assignment at the end is skipped.
            ConvertToAdmPasswordSelfServicePaneSettings(homePageCardsSettings.PasswordSelfServicePane,
                admHomePageCardsSettings.PasswordSelfServicePane);

            ConvertToAdmChangePasswordPaneSettings(homePageCardsSettings.ChangePasswordPane,
                admHomePageCardsSettings.ChangePasswordPane);

            ConvertToAdmPaneSettings(homePageCardsSettings.MyAccountPane,
                admHomePageCardsSettings.MyAccountPane);

            ConvertToAdmMultifactorAuthenticationPaneSettings(homePageCardsSettings.MultifactorAuthenticationPane,
                admHomePageCardsSettings);

            target.HomePageCardsSettings = admHomePageCardsSettings;
        }

        #endregion Base class overrides

        #region Private methods

        /// <summary>
        /// Writes the multifactor pane only when the service supports it, and fails loudly when an
        /// enabled pane cannot be stored.
        /// </summary>
        private void ConvertToAdmMultifactorAuthenticationPaneSettings(HomePagePaneSettings source,
            Interop.Adsi.Management.WebUI.IAdmWebUIHomePageCardsSettings target)
        {
            if (source == null)
            {
                return;
            }

            var homePageCardsSettings2 = ToCardsSettings2(target);
            // A disabled pane on an unsupporting service matches what reading would report, so
            // there is nothing to write.
            if (homePageCardsSettings2 == null && source.Enabled == false)
            {
                return;
            }
            else if (homePageCardsSettings2 == null)
            {
                // The message names the DNS host of the service from the converter context, so the
                // user can see which service lacks the feature.
                throw new Utils.ServiceNotSupportFeatureException(
                    string.Format(CultureInfo.CurrentCulture,
                        Resources.Strings.AdaxesServiceNotSupportFeatureTemplate,
                        Context.Service.DnsHostName));
            }

            ConvertToAdmPaneSettings(source, homePageCardsSettings2.MultifactorAuthenticationPane);
        }

        /// <summary>
        /// Writes Enabled first, then the disenroll flag, which needs the extended pane interface.
        /// </summary>
        private void ConvertToAdmPasswordSelfServicePaneSettings(
            PasswordSelfServicePaneSettings source,
            Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIHomePagePaneSettings target)
        {
            ConvertToAdmPaneSettings(source, target);

            // Only the target object is probed here, so support is decided by the service object
            // and not by the source settings.
            var passwordSelfServiceSettings = ToPasswordSelfServiceSettings(target);
            if (passwordSelfServiceSettings == null)
            {
                // Enabled has already been written at this point; the exception is raised only
                // when disenroll would otherwise be silently dropped.
                if (source.DisableDisenroll)
                {
                    throw new Utils.ServiceNotSupportFeatureException(
                        string.Format(CultureInfo.CurrentCulture, Resources.Strings.AdaxesServiceNotSupportFeatureTemplate,
                            Context.Service.DnsHostName));
                }
                return;
            }

            passwordSelfServiceSettings.DisableDisenroll = source.DisableDisenroll;
        }

        /// <summary>
        /// Copies the two periods and their flags; because the source constructor maps 0 to its
        /// defaults, a period of 0 never reaches the target through this path.
        /// </summary>
        private void ConvertToAdmChangePasswordPaneSettings(ChangePasswordPaneSettings source,
            Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIChangePasswordPaneSettings target)
        {
            ConvertToAdmPaneSettings(source, target);

            target.TimePeriodOfPasswordExpiration = source.TimePeriodOfPasswordExpiration;
            target.AccentTimePeriodOfPasswordExpiration = source.AccentTimePeriodOfPasswordExpiration;
            target.TimePeriodOfPasswordExpirationEnabled = source.TimePeriodOfPasswordExpirationEnabled;
            target.AccentTimePeriodOfPasswordExpirationEnabled = source.AccentTimePeriodOfPasswordExpirationEnabled;
        }

        /// <summary>
        /// Copies only the Enabled flag; the pane-specific helpers call it as their first step and
        /// then write their extra values.
        /// </summary>
        private void ConvertToAdmPaneSettings(HomePagePaneSettings source,
            Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIHomePagePaneSettings target)
        {
            target.Enabled = source.Enabled;
        }

        /// <summary>
        /// Returns the extended cards interface only when it is both castable and callable; callers
        /// treat null as an unsupporting service.
        /// </summary>
        private static Interop.Adsi.Management.WebUI.IAdmWebUIHomePageCardsSettings2 ToCardsSettings2(
            Interop.Adsi.Management.WebUI.IAdmWebUIHomePageCardsSettings admSettings)
        {
            // A failed cast yields null here instead of throwing.
            var admSettings2 =
                admSettings as Interop.Adsi.Management.WebUI.IAdmWebUIHomePageCardsSettings2;

            // Adm does not implement IAdmWebUIHomePageCardsSettings2
            if (admSettings2 == null)
            {
                return null;
            }

            // Adm does not correctly implement IAdmWebUIHomePageCardsSettings2
            try
            {
                // The ping call checks that the object really serves the interface; any exception
                // from it is taken as no support.
                admSettings2.PingIAdmWebUIHomePageCardsSettings2();
            }
            catch (Exception)
            {
                return null;
            }

            return admSettings2;
        }

        /// <summary>
        /// Works the same way as ToCardsSettings2 for the password self-service pane: a cast, then
        /// a ping, with null on either failure.
        /// </summary>
        private static Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIPasswordSelfServicePaneSettings ToPasswordSelfServiceSettings(
             Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIHomePagePaneSettings paneSettings)
        {
            var passwordSelfServiceSettings = paneSettings
                                                   as Interop.Adsi.Management.WebUI.HomePage.IAdmWebUIPasswordSelfServicePaneSettings;

            // Adm does not implement IAdmWebUIPasswordSelfServicePaneSettings
            if (passwordSelfServiceSettings == null)
            {
                return null;
            }

            // Adm does not correctly implement IAdmWebUIPasswordSelfServicePaneSettings
            try
            {
                passwordSelfServiceSettings.PingIAdmWebUIPasswordSelfServicePaneSettings();
            }
            catch (Exception)
            {
                return null;
            }

            return passwordSelfServiceSettings;
        }

        #endregion Private methods
    }
}
