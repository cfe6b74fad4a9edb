/*
 * Holds two on/off flags for the maximum receiving and sending message size settings, each written
 * by XmlSerializer as the named attribute and left false when absent; the class is also marked
 * Serializable.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMessageSizeRestrictionsSettings : IAdmWebUIExchangeMessageSizeRestrictionsSettings
    {
        #region IAdmWebUIExchangeMessageSizeRestrictionsSettings Members

        [XmlAttribute("maxReceivingMessageSizeEnabled")]
        public bool MaxReceivingMessageSizeEnabled
        {
            get;
            set;
        }

        [XmlAttribute("maxSendingMessageSizeEnabled")]
        public bool MaxSendingMessageSizeEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
