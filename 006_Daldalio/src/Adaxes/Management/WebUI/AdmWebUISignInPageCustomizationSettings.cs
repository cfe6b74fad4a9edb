/*
 * Holds sign-in page customization options: custom HTML for the top and bottom of the page, each
 * with its own switch, plus switches for help and support links and for language selection. The
 * switches are XML attributes of signInPageCustomizationSettings. The two HTML blocks are child
 * elements, so markup is written as element text rather than attribute values.
 */
namespace Daldalio.Adaxes.Management.WebUI
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using System.Xml.Serialization;

    /// <summary>
    /// Sign in page customization configuration settings.
    /// </summary>
    [XmlRoot("signInPageCustomizationSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class AdmWebUISignInPageCustomizationSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUISignInPageCustomizationSettings
    {
        /// <summary>
        /// The HTML fields are kept apart from their switches: setting text does not turn
        /// customization on, and turning it off keeps the stored text.
        /// </summary>
        private bool topPartHtmlCustomizationEnabled;
        private string topPartHtml;
        private bool bottomPartHtmlCustomizationEnabled;
        private string bottomPartHtml;
        private bool helpSupportLinksEnabled;
        private bool languageSelectionEnabled;

        #region IAdmWebUISignInPageCustomizationSettings
        [XmlAttribute("topPartHtmlCustomizationEnabled")]
        public bool TopPartHtmlCustomizationEnabled
        {
            get { return this.topPartHtmlCustomizationEnabled; }
            set { this.topPartHtmlCustomizationEnabled = value; }
        }

        /// <summary>
        /// Null HTML is left out of the XML, and reading back without the element leaves null.
        /// </summary>
        [XmlElement("topPartHtml", Namespace = AdaxesXml.NamespaceUri)]
        public string TopPartHtml
        {
            get { return this.topPartHtml; }
            set { this.topPartHtml = value; }
        }

        [XmlAttribute("bottomPartHtmlCustomizationEnabled")]
        public bool BottomPartHtmlCustomizationEnabled
        {
            get { return this.bottomPartHtmlCustomizationEnabled; }
            set { this.bottomPartHtmlCustomizationEnabled = value; }
        }

        [XmlElement("bottomPartHtml", Namespace = AdaxesXml.NamespaceUri)]
        public string BottomPartHtml
        {
            get { return this.bottomPartHtml; }
            set { this.bottomPartHtml = value; }
        }

        [XmlAttribute("helpSupportLinksEnabled")]
        public bool HelpSupportLinksEnabled
        {
            get { return this.helpSupportLinksEnabled; }
            set { this.helpSupportLinksEnabled = value; }
        }

        [XmlAttribute("languageSelectionEnabled")]
        public bool LanguageSelectionEnabled
        {
            get { return this.languageSelectionEnabled; }
            set { this.languageSelectionEnabled = value; }
        }
        #endregion
    }
}
