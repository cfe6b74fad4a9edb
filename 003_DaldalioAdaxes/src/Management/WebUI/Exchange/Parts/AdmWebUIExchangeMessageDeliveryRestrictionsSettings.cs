/*
 * Holds two on/off flags for the accept-messages-from and reject-messages-from settings, each
 * written by XmlSerializer as the named attribute and left false when absent; the class is also
 * marked Serializable.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMessageDeliveryRestrictionsSettings : IAdmWebUIExchangeMessageDeliveryRestrictionsSettings
    {
        #region IAdmWebUIExchangeMessageDeliveryRestrictionsSettings Members

        [XmlAttribute("acceptMessagesFromEnabled")]
        public bool AcceptMessagesFromEnabled
        {
            get;
            set;
        }

        [XmlAttribute("rejectMessagesFromEnabled")]
        public bool RejectMessagesFromEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
