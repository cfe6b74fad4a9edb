namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    /// <summary>
    /// The class for sending properties to the client app: model data
    /// </summary>
    public class SmsSettingsModel
    {
        /// <summary>
        /// Gets the value indicating whether SMS settings are configured.
        /// </summary>
        private readonly bool isConfigured;

        public bool IsConfigured
        {
            get { return isConfigured; }
        }

        /// <summary>
        /// Gets the the message max length.
        /// </summary>
        private readonly int messageMaxLength;

        public int MessageMaxLength
        {
            get { return messageMaxLength; }
        }

        /// <summary>
        /// Gets the meta-variable name for mobile phone number.
        /// </summary>
        private readonly string mobileNumberPropertyName;

        public string MobileNumberPropertyName
        {
            get { return mobileNumberPropertyName; }
        }

        /// <summary>
        /// Gets the value of Adaxes service for which Sms Settings are configured.
        /// </summary>
        private readonly string adaxesService;

        public string AdaxesService
        {
            get { return adaxesService; }
        }

        public SmsSettingsModel(
            bool isConfigured, int messageMaxLength, string mobileNumberPropertyName,
            string adaxesService)
        {
            this.isConfigured = isConfigured;
            this.messageMaxLength = messageMaxLength;
            this.mobileNumberPropertyName = mobileNumberPropertyName;
            this.adaxesService = adaxesService;
        }
    }

    /// <summary>
    /// Immutable result returned by the mail settings endpoint.
    /// </summary>
    public class MailSettingsModel
    {
        /// <summary>
        /// Gets the value indicating whether SMTP settings are configured.
        /// </summary>
        private readonly bool isConfigured;

        public bool IsConfigured
        {
            get { return isConfigured; }
        }

        /// <summary>
        /// Gets the value of Adaxes service for which SMTP Settings are configured.
        /// </summary>
        private readonly string adaxesService;

        public string AdaxesService
        {
            get { return adaxesService; }
        }

        public MailSettingsModel(bool isConfigured, string adaxesService)
        {
            this.isConfigured = isConfigured;
            this.adaxesService = adaxesService;
        }
    }

    /// <summary>
    /// Immutable result returned by the Web UI settings endpoint.
    /// </summary>
    public class WebUISettingsModel
    {
        /// <summary>
        /// Gets the value indicating whether Web UI settings are configured.
        /// </summary>
        private readonly bool isConfigured;

        public bool IsConfigured
        {
            get { return isConfigured; }
        }

        public WebUISettingsModel(bool isConfigured)
        {
            this.isConfigured = isConfigured;
        }
    }
}
