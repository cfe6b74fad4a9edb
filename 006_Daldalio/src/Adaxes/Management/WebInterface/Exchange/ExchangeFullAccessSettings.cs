/*
 * Keeps two full-access delegation flags as XML attributes and copies them to and from their
 * transfer object, field for field. ToDefaultDto is static and needs no instance.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    /// <summary>
    /// Full-access delegation switches stored as XML attributes.
    /// </summary>
    public class ExchangeFullAccessSettings
    {
        private bool doNotShowDefaultDelegatesEnabled;
        private bool allowControlAutoMappingFeatureEnabled;

        /// <summary>
        /// A missing attribute is never set by the serializer, so its flag keeps the field default
        /// of false.
        /// </summary>
        [XmlAttribute("doNotShowDefaultDelegatesEnabled")]
        public bool DoNotShowDefaultDelegatesEnabled
        {
            get { return doNotShowDefaultDelegatesEnabled; }
            set { doNotShowDefaultDelegatesEnabled = value; }
        }

        [XmlAttribute("allowControlAutoMappingFeatureEnabled")]
        public bool AllowControlAutoMappingFeatureEnabled
        {
            get { return allowControlAutoMappingFeatureEnabled; }
            set { allowControlAutoMappingFeatureEnabled = value; }
        }

        public ExchangeFullAccessSettingsDto ToDto()
        {
            return new ExchangeFullAccessSettingsDto
            {
                DoNotShowDefaultDelegatesEnabled = DoNotShowDefaultDelegatesEnabled,
                AllowControlAutoMappingFeatureEnabled = AllowControlAutoMappingFeatureEnabled
            };
        }

        /// <summary>
        /// The DTO must not be null; both flags are overwritten.
        /// </summary>
        public void FromDto(ExchangeFullAccessSettingsDto dto)
        {
            // A null dto throws here, before either flag changes, so a failed call leaves both
            // values as they were.
            DoNotShowDefaultDelegatesEnabled = dto.DoNotShowDefaultDelegatesEnabled;
            AllowControlAutoMappingFeatureEnabled = dto.AllowControlAutoMappingFeatureEnabled;
        }

        /// <summary>
        /// Creates a DTO with default settings.
        /// </summary>
        public static ExchangeFullAccessSettingsDto ToDefaultDto()
        {
            // These defaults differ from a new instance, where both flags start false:
            // ToDefaultDto turns auto-mapping control on, while new
            // ExchangeFullAccessSettings().ToDto() leaves it off.
            return new ExchangeFullAccessSettingsDto
            {
                DoNotShowDefaultDelegatesEnabled = false,
                AllowControlAutoMappingFeatureEnabled = true
            };
        }
    }
}
