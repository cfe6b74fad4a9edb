/*
 * Wraps ComponentElement configuration entries in editable settings. Load copies the element's
 * values into properties, Save writes them back, IsModified compares the two, and CopyTo moves the
 * properties to another settings object. ConfigurationObject must be assigned before Load, Save or
 * IsModified are called. The Password Self-Service subclass keeps its own typed reference and also
 * passes the element to the base, so both layers work on the same element; each of its overrides
 * runs the base first and then handles the link and prompt settings.
 */
using System;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Defines component settings of Web Interface. The only setting here is "enabled".
    /// </summary>
    internal class WebInterfaceComponentSettings : WebInterfaceSettingsImpl
    {
        /// <summary>
        /// Element backing these settings; it stays null until ConfigurationObject is set.
        /// </summary>
        private ComponentElement configurationObject;

        public WebInterfaceComponentSettings(string configurationType)
            : base(configurationType)
        {
            // Stays enabled until Load reads the element.
            enabled = true;
        }

        private bool enabled;

        /// <summary>
        /// Gets or sets <see cref="enabled"/> setting for component.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            // Only a ComponentElement is kept; for anything else, null included, the field becomes
            // null and ExceptionThrowHelper is called with the expected type.
            set
            {
                configurationObject = value as ComponentElement;
                if (configurationObject != null)
                    return;

                ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ComponentElement));
            }
        }

        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            // Reports a change when the edited flag differs from the element's stored value.
            return enabled != configurationObject.Enabled;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            enabled = configurationObject.Enabled;
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            configurationObject.Enabled = enabled;
        }

        public override void CopyTo(object copy)
        {
            // Only another WebInterfaceComponentSettings receives the value; other objects are
            // silently ignored.
            WebInterfaceComponentSettings c = copy as WebInterfaceComponentSettings;
            if (c == null)
                return;
            c.Enabled = enabled;
        }
    }

    /// <summary>
    /// Defines Password Self-Service component settings of Web Interface. Besides common component
    /// settings ("enabled" checkbox), additional settings are used to show or hide some links on
    /// "My User Profile" and "Password Management Summary" views.
    /// </summary>
    internal class WebInterfacePasswordSelfServiceComponentSettings : WebInterfaceComponentSettings
    {
        /// <summary>
        /// Separate from the base's private field of the same name; the setter keeps both pointing
        /// at the same element.
        /// </summary>
        private PasswordSelfServiceComponentElement configurationObject;

        public WebInterfacePasswordSelfServiceComponentSettings(string configurationType)
            : base(configurationType)
        {
            // Defaults until Load runs: every link shown, prompt frequency EveryTime, prompt
            // configuration off.
            Enabled = true;
            ShowDisenrollLink = true;
            ShowEnrollLink = true;
            ShowReenrollLink = true;
            PromptUserToEnroll = UserPssPromptFrequency.EveryTime;
            UserPssPromptConfigEnabled = false;
        }
        internal bool ShowDisenrollLink
        {
            get;
            set;
        }
        internal bool ShowEnrollLink
        {
            get;
            set;
        }
        internal bool ShowReenrollLink
        {
            get;
            set;
        }
        internal UserPssPromptFrequency PromptUserToEnroll
        {
            get;
            set;
        }
        internal bool UserPssPromptConfigEnabled
        {
            get;
            set;
        }
        #region Overrides of WebInterfaceComponentSettings

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                configurationObject = value as PasswordSelfServiceComponentElement;
                if (configurationObject != null)
                {
                    // Also binds the base so that base.Load, base.Save and base.IsModified read
                    // the same element.
                    base.ConfigurationObject = value as ComponentElement;
                    return;
                }

                ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(PasswordSelfServiceComponentElement));
            }
        }

        #endregion
        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            if (base.IsModified())
                return true;
            if (ShowDisenrollLink != configurationObject.ShowDisenrollLink)
                return true;
            if (ShowEnrollLink != configurationObject.ShowEnrollLink)
                return true;
            if (ShowReenrollLink != configurationObject.ShowReenrollLink)
                return true;
            if (UserPssPromptConfigEnabled != configurationObject.UserPssPromptConfigEnabled)
                return true;
            // The frequency counts only when prompt configuration is enabled, and both sides agree
            // on that flag by this point. For example, both disabled with different frequencies
            // reports no change.
            if (UserPssPromptConfigEnabled)
            {
                if (PromptUserToEnroll != configurationObject.PromptUserToEnroll)
                    return true;
            }
            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            //load common settings
            base.Load();

            ShowDisenrollLink = configurationObject.ShowDisenrollLink;
            ShowEnrollLink = configurationObject.ShowEnrollLink;
            ShowReenrollLink = configurationObject.ShowReenrollLink;
            UserPssPromptConfigEnabled = configurationObject.UserPssPromptConfigEnabled;
            // The frequency is loaded even when prompt configuration is off, so turning it on
            // shows the stored value.
            PromptUserToEnroll = configurationObject.PromptUserToEnroll;
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            //save common settings
            base.Save();

            configurationObject.ShowDisenrollLink = ShowDisenrollLink;
            configurationObject.ShowEnrollLink = ShowEnrollLink;
            configurationObject.ShowReenrollLink = ShowReenrollLink;

            configurationObject.UserPssPromptConfigEnabled = UserPssPromptConfigEnabled;
            // The frequency is written whether or not prompt configuration is enabled.
            configurationObject.PromptUserToEnroll = PromptUserToEnroll;
        }
        public override void CopyTo(object copy)
        {
            // The type is checked first, so base.CopyTo and the extra values are applied only to a
            // matching object.
            WebInterfacePasswordSelfServiceComponentSettings c = copy as WebInterfacePasswordSelfServiceComponentSettings;
            if (c == null)
                return;
            base.CopyTo(copy);

            c.ShowDisenrollLink = ShowDisenrollLink;
            c.ShowEnrollLink = ShowEnrollLink;
            c.ShowReenrollLink = ShowReenrollLink;
            c.UserPssPromptConfigEnabled = UserPssPromptConfigEnabled;
            c.PromptUserToEnroll = PromptUserToEnroll;
        }
	}
}
