/*
 * Settings for the change-password pane. They extend the pane's enabled flag with two
 * password-expiration periods, each with its own enable flag. A zero period is replaced by a
 * built-in value at construction.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    [Serializable]
    public class ChangePasswordPaneSettings : HomePagePaneSettings
    {
        #region Properties

        private readonly bool timePeriodOfPasswordExpirationEnabled;
        private readonly int timePeriodOfPasswordExpiration;
        private readonly bool accentTimePeriodOfPasswordExpirationEnabled;
        private readonly int accentTimePeriodOfPasswordExpiration;

        #endregion
        #region Constructors
        /// <summary>
        /// Parameter order differs from field order: both ints come before both bools, so swapping
        /// the two int arguments compiles silently.
        /// </summary>
        public ChangePasswordPaneSettings(
            bool enabled, 
            int timePeriodOfPasswordExpiration, 
            int accentTimePeriodOfPasswordExpiration, 
            bool timePeriodOfPasswordExpirationEnabled, 
            bool accentTimePeriodOfPasswordExpirationEnabled)
            : base(enabled)
        {
            // Zero stands for unset here. For example, arguments (true, 0, 5, true, false) give
            // TimePeriodOfPasswordExpiration 7 and AccentTimePeriodOfPasswordExpiration 5.
            // Negative values are not replaced and are kept as given.
            this.timePeriodOfPasswordExpiration = timePeriodOfPasswordExpiration == 0 ? 7 : timePeriodOfPasswordExpiration;
            this.accentTimePeriodOfPasswordExpiration = accentTimePeriodOfPasswordExpiration == 0 ? 3 : accentTimePeriodOfPasswordExpiration;
            this.timePeriodOfPasswordExpirationEnabled = timePeriodOfPasswordExpirationEnabled;
            this.accentTimePeriodOfPasswordExpirationEnabled = accentTimePeriodOfPasswordExpirationEnabled;
        }
        #endregion

        public bool TimePeriodOfPasswordExpirationEnabled => timePeriodOfPasswordExpirationEnabled;

        public int TimePeriodOfPasswordExpiration => timePeriodOfPasswordExpiration;

        public bool AccentTimePeriodOfPasswordExpirationEnabled => accentTimePeriodOfPasswordExpirationEnabled;

        public int AccentTimePeriodOfPasswordExpiration => accentTimePeriodOfPasswordExpiration;
    }
}
