/*
 * Settings for showing account and password status while browsing: a switch, which statuses to
 * show, and two day counts. Missing day counts fall back to 7 in the constructor, so the
 * properties expose plain ints that are always set.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class BrowsingAccountPasswordStatusSettings
    {
        /// <summary>
        /// Used only when the matching constructor argument is null.
        /// </summary>
        private const int AccountExpirationAfterDaysDefaultValue = 7;
        private const int PasswordExpirationAfterDaysDefaultValue = 7;

        private readonly bool displayStatusEnabled;
        private readonly ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus;
        private readonly int accountExpirationAfterDays;
        private readonly int passwordExpirationAfterDays;

        public BrowsingAccountPasswordStatusSettings(
            bool displayStatusEnabled,
            ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus,
            int? accountExpirationAfterDays,
            int? passwordExpirationAfterDays)
        {
            this.displayStatusEnabled = displayStatusEnabled;
            // Stored as given, whether or not displayStatusEnabled is set.
            this.displayStatus = displayStatus;
            // Only null triggers the default, so null gives 7; 0 or a negative number passes
            // through unchanged.
            this.accountExpirationAfterDays = accountExpirationAfterDays ?? AccountExpirationAfterDaysDefaultValue;
            this.passwordExpirationAfterDays = passwordExpirationAfterDays ?? PasswordExpirationAfterDaysDefaultValue;
        }

        public bool DisplayStatusEnabled
        {
            get { return this.displayStatusEnabled; }
        }

        public ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM DisplayStatus
        {
            get { return this.displayStatus; }
        }

        public int AccountExpirationAfterDays
        {
            get { return accountExpirationAfterDays; }
        }

        public int PasswordExpirationAfterDays
        {
            get { return passwordExpirationAfterDays; }
        }
    }
}
