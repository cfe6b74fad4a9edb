using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange
{
    /// <summary>
    /// Represents a configured recipient type (User/Group/Contact).
    /// </summary>
    [Serializable]
    public class ExchangePropertiesSettingsRecipientType
    {
        /// <summary>
        /// These fields are not readonly, but nothing here changes them after construction.
        /// </summary>
        private bool enabled;
        private ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;
        private ExchangePropertiesSettings exchangePropertiesSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="Daldalio.Adaxes.Web.Common.Configuration.Exchange.ExchangePropertiesSettingsRecipientType" /> class.
        /// </summary>
        /// <param name="enabled">A value specifying whether Recipient Type's settings section is enabled.</param>
        /// <param name="recipientType">A value specifying Recipient Type.</param>
        /// <param name="exchangePropertiesSettings">An object containing Recipient Type's settings.</param>
        public ExchangePropertiesSettingsRecipientType(bool enabled,
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType,
            ExchangePropertiesSettings exchangePropertiesSettings)
        {
            this.enabled = enabled;
            this.recipientType = recipientType;
            // Stored by reference; changes to the settings object show through this wrapper.
            this.exchangePropertiesSettings = exchangePropertiesSettings;
        }

        /// <summary>
        /// Gets the value specifying whether Recipient Type's settings section is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// Gets the value specifying the type of the recipient.
        /// </summary>
        public ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType
        {
            get { return recipientType; }
        }

        /// <summary>
        /// Gets the Recipient Type's settings.
        /// </summary>
        public ExchangePropertiesSettings ExchangePropertiesSettings
        {
            get { return exchangePropertiesSettings; }
        }
    }
}
