using System.Configuration;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Sign-in page settings. A new instance already carries the default sub-header resource key,
    /// and unknown attributes or child elements are ignored.
    /// </summary>
    public class SignInOptionsElement : ConfigurationElement
    {
        private const string PageSubHeaderHtmlDefaultResourceKey = "Strings, PageSubHeaderHtml";
        private const string UseWinAuthAttrName = "useWinAuth";
        private const string PreventUsernameDisclosureAttrName = "preventUsernameDisclosure";
        private const string DefaultDomainElementName = "defaultDomain";
        private const string ExampleTextElementName = "exampleText";
        private const string PageSubHeaderHtmlElementName = "pageSubHeaderHtml";
        private const string UsernamePropertiesElementName = "usernameProperties";

        /// <summary>
        /// The tag in which the element should reside when it is a part of user configuration.
        /// </summary>
        public const string TagName = "signinOptions";

        #region Implicit default state

        /// <summary>
        /// Creates a new instance of <see cref="SignInOptionsElement"/> that represents default configuration element state.
        /// </summary>
        public SignInOptionsElement()
        {
            // Sets the default here because there is no declarative default for a nested element.
            // Deserialized markup can then overwrite it.
            PageSubHeaderHtml.ResourceKey = PageSubHeaderHtmlDefaultResourceKey;
        }

        #endregion

        /// <summary>
        /// Accepts any unrecognised attribute or child element so that extra markup does not stop
        /// loading.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            return true;
        }

        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            return true;
        }

        [ConfigurationProperty(UseWinAuthAttrName, IsRequired = false, DefaultValue = false)]
        public bool UseWinAuth
        {
            get { return (bool)this[UseWinAuthAttrName]; }
            set { this[UseWinAuthAttrName] = value; }
        }

        /// <summary>
        /// Uses the literal attribute name, which must stay equal to
        /// PreventUsernameDisclosureAttrName or the getter and setter address a different property.
        /// </summary>
        [ConfigurationProperty("preventUsernameDisclosure", DefaultValue = false)]
        public bool PreventUsernameDisclosure
        {
            get { return (bool)this[PreventUsernameDisclosureAttrName]; }
            set { this[PreventUsernameDisclosureAttrName] = value; }
        }

        /// <summary>
        /// <para>
        /// A domain name to prepend to the username that was entered in when signging in,
        /// if the username doesn't contain an explicit domain name already.
        /// </para>
        /// <para>
        /// If set to <b>null</b> its value is ignored.
        /// </para>
        /// </summary>
        [ConfigurationProperty(DefaultDomainElementName, IsRequired = false)]
        public OptionalNameElement DefaultDomain
        {
            get { return this[DefaultDomainElementName] as OptionalNameElement; }
            set { this[DefaultDomainElementName] = value; }
        }

        /// <summary>
        /// An example text to show on the sign-in form.
        /// </summary>
        [ConfigurationProperty(ExampleTextElementName, IsRequired = false)]
        public OptionalTextElement ExampleText
        {
            get { return this[ExampleTextElementName] as OptionalTextElement; }
            set { this[ExampleTextElementName] = value; }
        }

        /// <summary>
        /// The HTML that should be displayed under the presentation component title, when sign-in form is displayed.
        /// </summary>
        [ConfigurationProperty(PageSubHeaderHtmlElementName, IsRequired = false)]
        public ResourceStringElement PageSubHeaderHtml
        {
            get { return this[PageSubHeaderHtmlElementName] as ResourceStringElement; }
            set { this[PageSubHeaderHtmlElementName] = value; }
        }

        /// <summary>
        /// Read-only. Callers edit the returned collection rather than replacing it.
        /// </summary>
        [ConfigurationProperty(UsernamePropertiesElementName, IsRequired = false)]
        public UsernamePropertiesCollection UsernameProperties
        {
            get { return this[UsernamePropertiesElementName] as UsernamePropertiesCollection; }
        }
    }
}
