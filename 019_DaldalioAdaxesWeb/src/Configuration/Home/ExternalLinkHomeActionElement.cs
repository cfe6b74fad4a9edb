using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Configures the home action for opening a link to an external web page.
    /// </summary>
    public class ExternalLinkHomeActionElement : HomeActionElement
    {
        /// <summary>
        /// Override this in a derived class to return the name of the XML element
        /// representing the particular home action.
        /// </summary>
        /// <returns>The name of the XML element corresponding to the home action.</returns>
        public override string ElementName
        {
            get
            {
                // Must match the XML element name of this action.
                return "externalLink";
            }
        }

        /// <summary>
        /// Gets or sets a URL of a page to be opened.
        /// </summary>
        [ConfigurationProperty("externalUrl", IsRequired = true)]
        public string ExternalUrl
        {
            get
            {
                // Required. The URL is stored as given; this element does not check its format.
                return (string)this["externalUrl"];
            }
            set
            {
                this["externalUrl"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the specified external URL will be opened
        /// in the current window or in a new one.
        /// </summary>
        [ConfigurationProperty("openInNewWindow")]
        public bool OpenInNewWindow
        {
            get
            {
                // Reads as false when the attribute is absent, so by default the link opens in the
                // current window.
                return (bool)this["openInNewWindow"];
            }
            set
            {
                this["openInNewWindow"] = value;
            }
        }

        /// <summary>
        /// Builds the home page action this element describes, for the given request.
        /// </summary>
        public override HomeAction CreateAction(IHttpContext context)
        {
            return new ExternalLinkHomeAction(this, context);
        }
    }
}
