/*
 * Holds immutable, serializable settings for showing account and password status: whether the
 * status is displayed, which statuses to show, and how many days ahead an account or password
 * counts as expiring. The constructor replaces a missing day count with a default of 7. All fields
 * are readonly, so values never change after construction, and the properties return them
 * unchanged.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class BrowsingAccountPasswordStatusSettings
    {
        private const int AccountExpirationAfterDaysDefaultValue = 7;
        private const int PasswordExpirationAfterDaysDefaultValue = 7;

        private readonly bool displayStatusEnabled;
        private readonly ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus;
        private readonly int accountExpirationAfterDays;
        private readonly int passwordExpirationAfterDays;

        public BrowsingAccountPasswordStatusSettings(
            bool displayStatusEnabled,
            ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus,
            int? accountExpirationAfterDays, int? passwordExpirationAfterDays)
        {
            this.displayStatusEnabled = displayStatusEnabled;
            this.displayStatus = displayStatus;
            // Only null is replaced by the default, so null gives 7 while an explicit 0 or
            // negative count is stored as passed.
            this.accountExpirationAfterDays = accountExpirationAfterDays ?? AccountExpirationAfterDaysDefaultValue;
            // Same rule as the account threshold: null passwordExpirationAfterDays gives 7, and
            // any supplied number is kept.
            this.passwordExpirationAfterDays = passwordExpirationAfterDays ?? PasswordExpirationAfterDaysDefaultValue;
        }

        public bool DisplayStatusEnabled { get { return this.displayStatusEnabled; } }
        public ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM DisplayStatus { get { return this.displayStatus; } }
        public int AccountExpirationAfterDays { get { return this.accountExpirationAfterDays; } }
        public int PasswordExpirationAfterDays { get { return this.passwordExpirationAfterDays; } }
    }
}
