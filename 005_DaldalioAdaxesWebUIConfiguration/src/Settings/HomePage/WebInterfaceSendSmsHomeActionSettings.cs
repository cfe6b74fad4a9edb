using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    /// <summary>
    /// Gather the settings for send sms home page action
    /// </summary>
    internal class WebInterfaceSendSmsHomeActionSettings :
        WebInterfaceTargetObjectHomeActionSettings
    {
        /// <summary>
        /// Stays null for a new action until Save creates the element.
        /// </summary>
        private SendSmsHomeActionElement sendSmsActionElement;

        private string defaultText;
        private bool forceUseDefaultText;

        /// <summary>
        /// Create new instance of SMS action settings
        /// </summary>
        /// <param name="configurationType">configuration type</param>
        public WebInterfaceSendSmsHomeActionSettings(
            string configurationType)
            : base(configurationType)
        { }

        /// <summary>
        /// Gets or sets default text for the request
        /// </summary>
        public string DefaultText
        {
            get { return defaultText; }
            set
            {
                defaultText = value;
            }
        }

        /// <summary>
        /// Gets or sets if the default text
        /// should be always used on the client.
        /// </summary>
        public bool ForceUseDefaultText
        {
            get { return forceUseDefaultText; }
            set
            {
                forceUseDefaultText = value;
            }
        }

        /// <summary>
        /// Gets or sets configuration element
        /// to store the settings to
        /// </summary>
        public override object ConfigurationObject
        {
            get
            {
                return sendSmsActionElement;
            }
            set
            {
                sendSmsActionElement = value as SendSmsHomeActionElement;
                // The type is checked before the base class receives the value, so both always
                // refer to the same element.
                if (sendSmsActionElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(SendSmsHomeActionElement));

                base.ConfigurationObject = value;
            }
        }

        /// <summary>
        /// Check if the settings has been changed
        /// </summary>
        /// <returns>true if settings was changed</returns>
        public override bool IsModified()
        {
            // A settings object with no element yet has nothing saved, so it always counts as
            // changed.
            if (sendSmsActionElement == null)
                return true;

            // The default text is compared ignoring case: changing only its case, for example
            // "Hello" to "hello", is not reported as a change.
            if (!StringComparer.OrdinalIgnoreCase.Equals(defaultText,
                sendSmsActionElement.DefaultText) ||
                forceUseDefaultText !=
                    sendSmsActionElement.ForceUseDefaultText)
            {
                return true;
            }
            return base.IsModified();
        }

        /// <summary>
        /// Load the settings from the object
        /// </summary>
        public override void Load()
        {
            // Own fields are read first, then base.Load reads the shared target object settings.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(
                sendSmsActionElement);
            forceUseDefaultText =
                sendSmsActionElement.ForceUseDefaultText;
            defaultText =
                sendSmsActionElement.DefaultText;
            base.Load();
        }

        /// <summary>
        /// Save settings to the object
        /// </summary>
        public override void Save()
        {
            // Assigned through base.ConfigurationObject, bypassing this class's setter, so the new
            // element is used by base.Save below.
            if (sendSmsActionElement == null)
            {
                sendSmsActionElement = new SendSmsHomeActionElement();
                base.ConfigurationObject = sendSmsActionElement;
            }

            sendSmsActionElement.ForceUseDefaultText =
                forceUseDefaultText;
            sendSmsActionElement.DefaultText =
                defaultText;

            base.Save();
        }

        /// <summary>
        /// Copy settings to another instance
        /// </summary>
        /// <param name="copy">an object to copy settings to</param>
        public override void CopyTo(object copy)
        {
            WebInterfaceSendSmsHomeActionSettings copySettings =
                copy as WebInterfaceSendSmsHomeActionSettings;

            // A copy of a different type is ignored, and the base settings are not copied either.
            if (copySettings == null)
                return;

            copySettings.defaultText =
                defaultText;
            copySettings.forceUseDefaultText =
                forceUseDefaultText;

            base.CopyTo(copy);
        }
    }
}
