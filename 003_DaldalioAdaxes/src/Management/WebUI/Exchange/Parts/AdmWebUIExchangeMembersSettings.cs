/*
 * Holds a single enabled flag for the members section, serialized as the enabled attribute and
 * left false when absent; the class is also marked Serializable.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeMembersSettings : IAdmWebUIExchangeMembersSettings
    {
        #region IAdmWebUIExchangeMembersSettings Members

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get;
            set;
        }

        #endregion
    }
}
