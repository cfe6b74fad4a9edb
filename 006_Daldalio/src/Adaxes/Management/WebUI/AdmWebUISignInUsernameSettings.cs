/*
 * Holds sign-in username settings: a default domain with its switch, a list of username
 * properties, example text with its switch, and a remember-username switch. Scalars are XML
 * attributes, while the property list is written as repeated usernameProperties elements.
 */
namespace Daldalio.Adaxes.Management.WebUI
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Username transformation configuration settings.
    /// </summary>
    [XmlRoot("signInUsernameSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class AdmWebUISignInUsernameSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUISignInUsernameSettings
    {
        private bool defaultDomainEnabled;
        private string defaultDomain;
        private string[] usernameProperties;
        private bool exampleTextEnabled;
        private string exampleText;
        private bool rememberUsernameEnabled;

        #region IAdmWebUISignInUsernameSettings

        [XmlAttribute("defaultDomainEnabled")]
        public bool DefaultDomainEnabled
        {
            get { return this.defaultDomainEnabled; }
            set { this.defaultDomainEnabled = value; }
        }

        [XmlAttribute("defaultDomain")]
        public string DefaultDomain
        {
            get { return this.defaultDomain; }
            set { this.defaultDomain = value; }
        }

        /// <summary>
        /// With XmlElement on an array, each name becomes its own usernameProperties element with
        /// no wrapping element.
        /// </summary>
        [XmlElement("usernameProperties", Namespace = AdaxesXml.NamespaceUri)]
        public string[] UsernameProperties
        {
            get
            {
                if (this.usernameProperties != null)
                {
                    // A copy, so changes made by callers do not reach the stored list; a null
                    // field is reported as an empty array.
                    return (string[])this.usernameProperties.Clone();
                }

                return new string[0];
            }
            set
            {
                // Null clears the list. Otherwise null and empty names are dropped, so { "a",
                // null, "", "b" } is stored as { "a", "b" }.
                this.usernameProperties = value == null ? null : value.Where(item => !string.IsNullOrEmpty(item)).ToArray();
            }
        }

        [XmlAttribute("exampleTextEnabled")]
        public bool ExampleTextEnabled
        {
            get { return this.exampleTextEnabled; }
            set { this.exampleTextEnabled = value; }
        }

        [XmlAttribute("exampleText")]
        public string ExampleText
        {
            get { return this.exampleText; }
            set { this.exampleText = value; }
        }

        [XmlAttribute("rememberUsernameEnabled")]
        public bool RememberUsernameEnabled
        {
            get { return this.rememberUsernameEnabled; }
            set { this.rememberUsernameEnabled = value; }
        }
        #endregion
    }
}
