using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// A <see cref="ConfigurationElement"/> that configures the Active Directory panel on the Active Directory Management home page.
    /// </summary>
    public class ActiveDirectoryPanelElement
        : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a <see cref="ActiveDirectoryPanelContentType"/> enumeration value that specifies the content of the Active Directory panel
        /// as one of the <see cref="ActiveDirectoryPanelContentType"/> enumeration values.
        /// </summary>
        [ConfigurationProperty("contentType", IsRequired = true)]
        public ActiveDirectoryPanelContentType ContentType
        {
            get
            {
                // Required: a missing contentType attribute makes loading fail with a
                // configuration error. The text is parsed as an ActiveDirectoryPanelContentType
                // value.
                return (ActiveDirectoryPanelContentType)this["contentType"];
            }
            set
            {
                this["contentType"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="CustomDirectoryObjectContentElement"/> element which contains DNs of the Active Directory objects
        /// to be displayed under the Active Directory panel as links for quick access.
        /// <para/>
        /// This element has effect only when the value of the <see cref="ContentType"/> property set to <see cref="ActiveDirectoryPanelContentType.Custom"/>.
        /// </summary>
        [ConfigurationProperty("customObjects")]
        public CustomDirectoryObjectContentElement CustomObjectContent
        {
            get
            {
                // Read whatever ContentType is; ContentType alone decides whether these objects
                // are used.
                return (CustomDirectoryObjectContentElement)this["customObjects"];
            }
            set
            {
                this["customObjects"] = value;
            }
        }
    }
}
