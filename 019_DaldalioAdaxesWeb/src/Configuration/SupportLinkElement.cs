using System.ComponentModel;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Support link. The text and alt text default to the same support resource key, and the link
    /// points to the support page.
    /// </summary>
    public class SupportLinkElement : LinkElement
    {
        private const string UrlElementName = "href";

        /// <summary>
        /// The tag in which the element should reside when it is a part of user configuration.
        /// </summary>
        public const string TagName = "supportLink";

        internal const string AltTextDefaultResourceKey = "Strings, Support";
        internal const string TextDefaultResourceKey = "Strings, Support";
 
        /// <summary>
        /// Creates a new instance of <see cref="SupportLinkElement"/> that represents default configuration element state.
        /// </summary>
        public SupportLinkElement()
        {
            // Set in the constructor because nested elements have no attribute-based default.
            // Values from the markup replace them when loaded.
            AltText.ResourceKey = AltTextDefaultResourceKey;
            Text.ResourceKey = TextDefaultResourceKey;
        }

        [ConfigurationProperty(UrlElementName, IsRequired = false, DefaultValue = "~/Support.aspx")]
        public string Url
        {
            // Returns an empty string rather than null when the stored value is null.
            get { return (string)this[UrlElementName] ?? ""; }
            set { this[UrlElementName] = value; }
        }
    }
}
