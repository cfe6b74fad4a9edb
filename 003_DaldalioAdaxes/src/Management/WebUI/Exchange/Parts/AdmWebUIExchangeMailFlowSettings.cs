/*
 * Groups three nested mail-flow settings objects: delivery options, message size restrictions and
 * message delivery restrictions. Each has one backing field read by two properties. An
 * interface-typed, read-only property serves callers, and an Internal property with a concrete
 * type and a setter lets XmlSerializer write and read the child element. The Internal setters turn
 * null into a new default instance, so the interface getters never return null.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMailFlowSettings : IAdmWebUIExchangeMailFlowSettings
    {
        /// <summary>
        /// Initialized at construction, so a document without one of these child elements still
        /// leaves a default object in place.
        /// </summary>
        private AdmWebUIExchangeDeliveryOptionsSettings deliveryOptions = new AdmWebUIExchangeDeliveryOptionsSettings();
        private AdmWebUIExchangeMessageSizeRestrictionsSettings messageSizeRestrictions = new AdmWebUIExchangeMessageSizeRestrictionsSettings();
        private AdmWebUIExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions = new AdmWebUIExchangeMessageDeliveryRestrictionsSettings();

        #region IAdmWebUIExchangeMailFlowSettings Members

        public IAdmWebUIExchangeDeliveryOptionsSettings DeliveryOptions
        {
            get
            {
                return deliveryOptions;
            }
        }

        public IAdmWebUIExchangeMessageSizeRestrictionsSettings MessageSizeRestrictions
        {
            get
            {
                return messageSizeRestrictions;
            }
        }

        public IAdmWebUIExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
        {
            get
            {
                return messageDeliveryRestrictions;
            }
        }

        #endregion

        [XmlElement("deliveryOptions", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangeDeliveryOptionsSettings DeliveryOptionsInternal
        {
            get
            {
                return deliveryOptions;
            }
            set
            {
                // Null becomes a default instance; the same rule applies to the other two setters.
                deliveryOptions = value ?? new AdmWebUIExchangeDeliveryOptionsSettings();
            }
        }

        [XmlElement("messageSizeRestrictions", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangeMessageSizeRestrictionsSettings MessageSizeRestrictionsInternal
        {
            get
            {
                return messageSizeRestrictions;
            }
            set
            {
                messageSizeRestrictions = value ?? new AdmWebUIExchangeMessageSizeRestrictionsSettings();
            }
        }

        /// <summary>
        /// This element name begins with a capital M, unlike its siblings. XML names are
        /// case-sensitive, so stored documents must use that exact spelling.
        /// </summary>
        [XmlElement("MessageDeliveryRestrictions", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictionsInternal
        {
            get
            {
                return messageDeliveryRestrictions;
            }
            set
            {
                messageDeliveryRestrictions = value ?? new AdmWebUIExchangeMessageDeliveryRestrictionsSettings();
            }
        }
    }
}
