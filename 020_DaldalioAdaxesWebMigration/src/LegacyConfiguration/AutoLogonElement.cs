namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Configuration;
    using System.Xml;

    /// <summary>
    /// Represents the configuration section of autologon configuration element.
    /// </summary>
    public class AutoLogonElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the XML attribute that enables autologon.
        /// </summary>
        public const string EnabledAttributeName = "enabled";

        /// <summary>
        /// Xml tag name for this element.
        /// </summary>
        public const string TagName = "autologon";

        /// <summary>
        /// Gets or sets a value indicating whether autologon is enabled.
        /// </summary>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = false, DefaultValue = false)]
        public bool Enabled
        {
            // An absent attribute reads as false, so autologon is off unless the file enables it.
            get { return (bool)this[EnabledAttributeName]; }
            set { this[EnabledAttributeName] = value; }
        }

        #region Overrides

        /// <inheritDoc />
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Unknown attributes are accepted and ignored, so a legacy autologon tag with extra
            // attributes still loads instead of throwing.
            return true;
        }

        /// <inheritDoc />
        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            // Unknown child elements are likewise accepted and ignored rather than failing the
            // load.
            return true;
        }
        #endregion Overrides
    }
}
