/*
 * Holds two full-access display flags, each serialized by XmlSerializer as an XML attribute under
 * the given name and left false when the attribute is absent; the class is also marked
 * Serializable.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeFullAccessSettings : IAdmWebUIExchangeFullAccessSettings
    {
        #region IAdmWebUIExchangeFullAccessSettings Members

        [XmlAttribute("doNotShowDefaultDelegatesEnabled")]
        public bool DoNotShowDefaultDelegatesEnabled
        {
            get;
            set;
        }

        [XmlAttribute("allowControlAutoMappingFeatureEnabled")]
        public bool AllowControlAutoMappingFeatureEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
