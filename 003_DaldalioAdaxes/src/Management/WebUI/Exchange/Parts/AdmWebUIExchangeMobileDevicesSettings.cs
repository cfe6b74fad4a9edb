/*
 * Holds four on/off flags for mobile-device operations: allow, block, wipe and delete.
 * XmlSerializer writes each as the named attribute and leaves a missing one false. An instance is
 * nested in the Exchange features settings as its mobileDevicesSettings element.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMobileDevicesSettings : IAdmWebUIExchangeMobileDevicesSettings
    {
        #region IAdmWebUIExchangeMobileDevicesSettings Members

        [XmlAttribute("allowOperationEnabled")]
        public bool AllowOperationEnabled
        {
            get;
            set;
        }

        [XmlAttribute("blockOperationEnabled")]
        public bool BlockOperationEnabled
        {
            get;
            set;
        }

        [XmlAttribute("wipeOperationEnabled")]
        public bool WipeOperationEnabled
        {
            get;
            set;
        }

        [XmlAttribute("deleteOperationEnabled")]
        public bool DeleteOperationEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
