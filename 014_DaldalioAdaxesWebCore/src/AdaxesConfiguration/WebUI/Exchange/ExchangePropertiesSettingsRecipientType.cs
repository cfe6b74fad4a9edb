namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
    using Daldalio.Adaxes.Web.Core.Resources;

    public class ExchangePropertiesSettingsRecipientType
    {
        private ExchangePropertiesSettings exchangePropertiesSettings;
        private bool enabled;
        private ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;

        /// <summary>
        /// Values are stored exactly as passed, so a null exchangePropertiesSettings is kept and
        /// returned by its getter.
        /// </summary>
        public ExchangePropertiesSettingsRecipientType(bool enabled, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType, ExchangePropertiesSettings exchangePropertiesSettings)
        {
            this.enabled = enabled;
            this.recipientType = recipientType;
            this.exchangePropertiesSettings = exchangePropertiesSettings;
        }

        public bool Enabled
        {
            get { return this.enabled; }
        }

        public ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType
        {
            get { return this.recipientType; }
        }

        public ExchangePropertiesSettings ExchangePropertiesSettings
        {
            get { return this.exchangePropertiesSettings; }
        }
    }
}
