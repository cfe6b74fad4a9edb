/*
 * Configuration element that pairs a key name with an enabled flag. It accepts and ignores any
 * attribute or child element it does not declare, and its accessors fall back to an empty name and
 * to enabled when nothing is stored.
 */
using System.Configuration;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class OptionalNameElement : ConfigurationElement
    {
        private const string NameElementName = "name";
        private const string EnabledElementName = "enabled";

        /// <summary>
        /// Returning true marks every undeclared attribute as handled, so extra attributes never
        /// cause a configuration error.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            return true;
        }

        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            return true;
        }

        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "")]
        public string Name
        {
            // A null from the property bag becomes an empty string, so callers never get null for
            // the name.
            get => (string)this[NameElementName] ?? string.Empty;
            set => this[NameElementName] = value;
        }

        [ConfigurationProperty(EnabledElementName, IsKey = false, IsRequired = true, DefaultValue = true)]
        public bool? Enabled
        {
            get => (bool?)this[EnabledElementName] ?? true;
            set => this[EnabledElementName] = value;
        }

        public bool GetEnabled()
        {
            bool? enabled = this.Enabled;

            if (enabled == null)
            {
                return true;
            }

            return (bool)enabled;
        }
    }
}
