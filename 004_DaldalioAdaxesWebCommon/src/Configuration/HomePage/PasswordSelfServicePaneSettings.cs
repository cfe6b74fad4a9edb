using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a password self-service pane's settings.
    /// </summary>
    [Serializable]
    public class PasswordSelfServicePaneSettings : HomePagePaneSettings
    {
        /// <summary>
        /// Readonly, so the value is fixed at construction; a change needs a new instance.
        /// </summary>
        private readonly bool disableDisenroll;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldalio.Adaxes.Web.Common.Configuration.HomePage.PasswordSelfServicePaneSettings" /> class.
        /// </summary>
        /// <param name="enabled">The value specifying whether the password self-service pane is enabled.</param>
        /// <param name="disableDisenroll">The value specifying whether the Self-service Alert feature should be disabled</param>
        public PasswordSelfServicePaneSettings(bool enabled, bool disableDisenroll)
            : base(enabled)
        {
            // Stored as given; no check ties it to the enabled flag, so it can be true on a
            // disabled pane.
            this.disableDisenroll = disableDisenroll;
        }

        /// <summary>
        /// Gets the value specifying whether the Self-service Alert feature should be disabled
        /// </summary>
        public bool DisableDisenroll => disableDisenroll;
    }
}
