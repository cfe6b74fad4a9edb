/*
 * Converts the home page cards settings of a Web UI type configuration between the management
 * objects and the web layer's HomePageCardsSettings. It covers the password self-service, change
 * password, my account and multifactor authentication panes. The disenroll flag and the
 * multifactor pane live on extended interfaces; each is probed by a cast plus a ping call, and any
 * failure makes that feature count as unsupported. Reading fills unsupported features with false.
 * Writing throws ServiceNotSupportFeatureException only when a setting asks for an unsupported
 * feature to be on.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    [ServiceRegistration(typeof(IConfigurationConverter))]
    [ServiceRegistration(typeof(IHomePageCardsSettingsConverter))]
    public class HomePageCardsSettingsConverter : WebUITypeConfigurationConverter, IHomePageCardsSettingsConverter
    {
        public HomePageCardsSettingsConverter(ConfigurationConverterContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Public entry for callers that hold only the cards object; null is rejected before
        /// reading.
        /// </summary>
        public HomePageCardsSettings ConvertFromAdmConfiguration(IAdmWebUIHomePageCardsSettings admSettings)
        {
            if (admSettings == null)
            {
                throw new ArgumentNullException("admSettings");
            }
            return CreateHomePageCardsSettings(admSettings);
        }

        /// <summary>
        /// Replaces only target.HomePageCardsSettings.
        /// </summary>
        protected override void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.HomePageCardsSettings = CreateHomePageCardsSettings(source.HomePageCardsSettings);
        }

        protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // Null settings mean there is nothing to write, and the target is left untouched.
            HomePageCardsSettings homePageCardsSettings = source.HomePageCardsSettings;
            if (homePageCardsSettings == null)
            {
                return;
            }
            // The panes are written in this order, and the cards object is assigned back to the
            // target only after all four writes succeed.
            IAdmWebUIHomePageCardsSettings admCardsSettings = target.HomePageCardsSettings;
            ConvertToAdmPasswordSelfServicePaneSettings(homePageCardsSettings.PasswordSelfServicePane, admCardsSettings.PasswordSelfServicePane);
            ConvertToAdmChangePasswordPaneSettings(homePageCardsSettings.ChangePasswordPane, admCardsSettings.ChangePasswordPane);
            ConvertToAdmPaneSettings(homePageCardsSettings.MyAccountPane, admCardsSettings.MyAccountPane);
            ConvertToAdmMultifactorAuthenticationPaneSettings(homePageCardsSettings.MultifactorAuthenticationPane, admCardsSettings);
            target.HomePageCardsSettings = admCardsSettings;
        }

        /// <summary>
        /// A null source leaves the pane unchanged. On a service without the extended interface, a
        /// disabled pane is skipped quietly, since reading such a service yields false anyway; only
        /// an enabled pane there throws.
        /// </summary>
        private void ConvertToAdmMultifactorAuthenticationPaneSettings(HomePagePaneSettings source, IAdmWebUIHomePageCardsSettings target)
        {
            if (source == null)
            {
                return;
            }
            IAdmWebUIHomePageCardsSettings2 cardsSettings = ToCardsSettings2(target);
            if (cardsSettings == null && !source.Enabled)
            {
                return;
            }
            if (cardsSettings == null)
            {
                throw new ServiceNotSupportFeatureException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
            }
            ConvertToAdmPaneSettings(source, cardsSettings.MultifactorAuthenticationPane);
        }

        /// <summary>
        /// Enabled is written before the disenroll check. So when the flag is unsupported and set,
        /// the exception comes after Enabled has already changed on the target. An unsupported flag
        /// that is false is simply not written.
        /// </summary>
        private void ConvertToAdmPasswordSelfServicePaneSettings(PasswordSelfServicePaneSettings source, IAdmWebUIHomePagePaneSettings target)
        {
            ConvertToAdmPaneSettings(source, target);
            IAdmWebUIPasswordSelfServicePaneSettings passwordSelfServiceSettings = ToPasswordSelfServiceSettings(target);
            if (passwordSelfServiceSettings == null)
            {
                if (source.DisableDisenroll)
                {
                    throw new ServiceNotSupportFeatureException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }
                return;
            }
            passwordSelfServiceSettings.DisableDisenroll = source.DisableDisenroll;
        }

        /// <summary>
        /// Copies Enabled and the four expiration fields one to one.
        /// </summary>
        private static void ConvertToAdmChangePasswordPaneSettings(ChangePasswordPaneSettings source, IAdmWebUIChangePasswordPaneSettings target)
        {
            ConvertToAdmPaneSettings(source, target);
            target.TimePeriodOfPasswordExpiration = source.TimePeriodOfPasswordExpiration;
            target.AccentTimePeriodOfPasswordExpiration = source.AccentTimePeriodOfPasswordExpiration;
            target.TimePeriodOfPasswordExpirationEnabled = source.TimePeriodOfPasswordExpirationEnabled;
            target.AccentTimePeriodOfPasswordExpirationEnabled = source.AccentTimePeriodOfPasswordExpirationEnabled;
        }

        /// <summary>
        /// Every pane goes through this; only the Enabled flag is copied.
        /// </summary>
        private static void ConvertToAdmPaneSettings(HomePagePaneSettings source, IAdmWebUIHomePagePaneSettings target)
        {
            target.Enabled = source.Enabled;
        }

        /// <summary>
        /// Builds the web settings from every pane. DisableDisenroll defaults to false, and the
        /// multifactor pane to disabled, when the service lacks the interface for them.
        /// </summary>
        private static HomePageCardsSettings CreateHomePageCardsSettings(IAdmWebUIHomePageCardsSettings admSettings)
        {
            IAdmWebUIHomePageCardsSettings2 cardsSettings = ToCardsSettings2(admSettings);
            IAdmWebUIPasswordSelfServicePaneSettings passwordSelfServiceSettings = ToPasswordSelfServiceSettings(admSettings.PasswordSelfServicePane);
            bool disableDisenroll = false;
            if (passwordSelfServiceSettings != null)
            {
                disableDisenroll = passwordSelfServiceSettings.DisableDisenroll;
            }
            PasswordSelfServicePaneSettings passwordSelfServicePane = new PasswordSelfServicePaneSettings(admSettings.PasswordSelfServicePane.Enabled, disableDisenroll);
            IAdmWebUIChangePasswordPaneSettings changePasswordPane = admSettings.ChangePasswordPane;
            ChangePasswordPaneSettings changePasswordPaneSettings = new ChangePasswordPaneSettings(((IAdmWebUIHomePagePaneSettings)changePasswordPane).Enabled, changePasswordPane.TimePeriodOfPasswordExpiration, changePasswordPane.AccentTimePeriodOfPasswordExpiration, changePasswordPane.TimePeriodOfPasswordExpirationEnabled, changePasswordPane.AccentTimePeriodOfPasswordExpirationEnabled);
            HomePagePaneSettings myAccountPane = new HomePagePaneSettings(admSettings.MyAccountPane.Enabled);
            HomePagePaneSettings multifactorAuthenticationPane = null;
            if (cardsSettings != null)
            {
                multifactorAuthenticationPane = new HomePagePaneSettings(cardsSettings.MultifactorAuthenticationPane.Enabled);
            }
            else
            {
                multifactorAuthenticationPane = new HomePagePaneSettings(false);
            }
            return new HomePageCardsSettings(passwordSelfServicePane, changePasswordPaneSettings, myAccountPane, multifactorAuthenticationPane);
        }

        /// <summary>
        /// Returns null when the cast fails or the ping call throws any exception, so callers treat
        /// the multifactor pane as unsupported.
        /// </summary>
        private static IAdmWebUIHomePageCardsSettings2 ToCardsSettings2(IAdmWebUIHomePageCardsSettings admSettings)
        {
            IAdmWebUIHomePageCardsSettings2 admWebUIHomePageCardsSettings = admSettings as IAdmWebUIHomePageCardsSettings2;
            if (admWebUIHomePageCardsSettings == null)
            {
                return null;
            }
            try
            {
                admWebUIHomePageCardsSettings.PingIAdmWebUIHomePageCardsSettings2();
            }
            catch (Exception)
            {
                return null;
            }
            return admWebUIHomePageCardsSettings;
        }

        /// <summary>
        /// Same probe for the password self-service pane: a failed cast or any exception from the
        /// ping call gives null, which makes DisableDisenroll unsupported.
        /// </summary>
        private static IAdmWebUIPasswordSelfServicePaneSettings ToPasswordSelfServiceSettings(IAdmWebUIHomePagePaneSettings paneSettings)
        {
            IAdmWebUIPasswordSelfServicePaneSettings admWebUIPasswordSelfServicePaneSettings = paneSettings as IAdmWebUIPasswordSelfServicePaneSettings;
            if (admWebUIPasswordSelfServicePaneSettings == null)
            {
                return null;
            }
            try
            {
                admWebUIPasswordSelfServicePaneSettings.PingIAdmWebUIPasswordSelfServicePaneSettings();
            }
            catch (Exception)
            {
                return null;
            }
            return admWebUIPasswordSelfServicePaneSettings;
        }
    }
}
