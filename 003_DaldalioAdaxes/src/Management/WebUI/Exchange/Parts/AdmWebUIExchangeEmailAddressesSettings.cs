/*
 * Holds two email-address section switches, one for the address list and one for automatic updates
 * by policy. XmlSerializer stores each as an attribute with the field's camel-case name.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeEmailAddressesSettings : IAdmWebUIExchangeEmailAddressesSettings
    {
        /// <summary>
        /// Both start false; an attribute absent from the XML keeps its switch false.
        /// </summary>
        private bool emailAddressesEnabled;
        private bool autoUpdateBasedOnPolicyEnabled;

        [XmlAttribute("emailAddressesEnabled")]
        public bool EmailAddressesEnabled
        {
            get { return emailAddressesEnabled; }
            set { emailAddressesEnabled = value; }
        }

        [XmlAttribute("autoUpdateBasedOnPolicyEnabled")]
        public bool AutoUpdateBasedOnPolicyEnabled
        {
            get { return autoUpdateBasedOnPolicyEnabled; }
            set { autoUpdateBasedOnPolicyEnabled = value; }
        }
    }
}
