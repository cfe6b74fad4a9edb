using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Legacy help link. The link points to the help page unless the markup gives another URL.
    /// </summary>
    public class HelpLinkElement : LinkElement
    {
        private const string UrlElementName = "href";

        [ConfigurationProperty(UrlElementName, IsRequired = false, DefaultValue = "~/Help/default.htm")]
        public string Url
        {
            get { return (string)this[UrlElementName] ?? ""; }
            set { this[UrlElementName] = value; }
        }
    }
}
