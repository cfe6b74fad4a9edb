using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Section to configure autologon feature.
    /// </summary>
    public class AutoLogonElement : ConfigurationElement
    {
        #region Internal members

        /// <summary>
        /// Name of the "enabled" attribute.
        /// </summary>
        public const string EnabledAttributeName = "enabled";

        /// <summary>
        /// Name of the autologon tag.
        /// </summary>
        public const string TagName = "autologon";

        #endregion Internal members

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the autologon is enabled or disabled.
        /// </summary>
        /// <value><c>true</c> if client is authenticated via Windows local domain account in case of non-secured http connection; otherwise, <c>false</c>.</value>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = false, DefaultValue = false)]
        public bool Enabled
        {
            get
            {
                // The attribute is optional with a default of false, so an absent attribute reads
                // as disabled.
                return (bool)this[EnabledAttributeName];
            }
            set
            {
                this[EnabledAttributeName] = value;
            }
        }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// See the description of OnDeserializeUnrecognizedAttribute() in the MSDN
        /// for the base class.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Ignore unknown attributes.
            return true;
        }

        /// <summary>
        /// See the description of OnDeserializeUnrecognizedElement() in the MSDN
        /// for the base class.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            // Ignore unknown elements.
            return true;
        }

        #endregion
    }
}
