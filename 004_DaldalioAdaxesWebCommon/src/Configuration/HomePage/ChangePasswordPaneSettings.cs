using System;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a change password pane's settings.
    /// </summary>
    [Serializable]
    public class ChangePasswordPaneSettings : HomePagePaneSettings
    {
        private readonly bool timePeriodOfPasswordExpirationEnabled;
        private readonly int timePeriodOfPasswordExpiration;
        private readonly bool accentTimePeriodOfPasswordExpirationEnabled;
        private readonly int accentTimePeriodOfPasswordExpiration;
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.HomePage.ChangePasswordPaneSettings" /> class.
        /// </summary>
        /// <param name="enabled">The value specifying whether the change password pane is enabled.</param>
        /// <param name="timePeriodOfPasswordExpiration">Lists a time period before password expiration which the end user will see a notification about password expiration.</param>
        /// <param name="accentTimePeriodOfPasswordExpiration">Period of time before password expiring. Highlight in red.</param>
        /// <param name="timePeriodOfPasswordExpirationEnabled">A value specifying whether notifications about passwords expiration to be sent</param>
        /// <param name="accentTimePeriodOfPasswordExpirationEnabled">Period of time before password expiring. Highlight in red - enabled </param>
        public ChangePasswordPaneSettings(bool enabled, 
            int timePeriodOfPasswordExpiration,
            int accentTimePeriodOfPasswordExpiration,
            bool timePeriodOfPasswordExpirationEnabled,
            bool accentTimePeriodOfPasswordExpirationEnabled)
            : base(enabled)
        {
            // Zero is treated as unset and replaced by defaults: 7 for the notice period and 3 for
            // the highlight period. So a stored 0 reads back as 7 and 3, and zero can never be
            // kept. Negative values pass through.
            this.timePeriodOfPasswordExpiration = timePeriodOfPasswordExpiration == 0 ? 7 : timePeriodOfPasswordExpiration;
            this.accentTimePeriodOfPasswordExpiration = accentTimePeriodOfPasswordExpiration == 0 ? 3: accentTimePeriodOfPasswordExpiration ;
            // The enabled flags are kept apart from the periods, so a period keeps its value even
            // while its flag is off.
            this.timePeriodOfPasswordExpirationEnabled = timePeriodOfPasswordExpirationEnabled;
            this.accentTimePeriodOfPasswordExpirationEnabled = accentTimePeriodOfPasswordExpirationEnabled;
        }

        /// <summary>
        /// A value specifying whether notifications about passwords expiration to be sent
        /// </summary>
        public bool TimePeriodOfPasswordExpirationEnabled
        {
            get { return timePeriodOfPasswordExpirationEnabled; }
        }

        /// <summary>
        /// Lists a time period before password expiration which the end user will see a notification about password expiration.
        /// </summary>
        public int TimePeriodOfPasswordExpiration
        {
            get { return timePeriodOfPasswordExpiration; }
        }

        /// <summary>
        /// A value specifying whether Highlight in red should run.
        /// </summary>
        public bool AccentTimePeriodOfPasswordExpirationEnabled
        {
            get { return accentTimePeriodOfPasswordExpirationEnabled;  }
        }

        /// <summary>
        /// Period of time before password expiring. Highlight in red.
        /// </summary>
        public int AccentTimePeriodOfPasswordExpiration
        {
            get { return accentTimePeriodOfPasswordExpiration;  }
        }
    }
}
