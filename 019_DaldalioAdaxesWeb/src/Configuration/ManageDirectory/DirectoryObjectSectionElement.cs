/*
 * Base for each page section entry, holding the shared hidden, title and description settings; the
 * concrete class names its XML tag through ElementName. Serialization wraps the base attributes in
 * that tag, and the section collection maps the same tag back to the class when reading, so the
 * two names must agree.
 */
using System.Configuration;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
    public abstract class DirectoryObjectSectionElement : ConfigurationElement
    {
        [ConfigurationProperty("hiddenByDefault", DefaultValue = false)]
        public bool HiddenByDefault
        {
            get { return (bool)this["hiddenByDefault"]; }
            set { this["hiddenByDefault"] = value; }
        }

        [ConfigurationProperty("title", IsRequired = true)]
        public ResourceStringElement Title
        {
            get { return (ResourceStringElement)this["title"]; }
            set { this["title"] = value; }
        }

        [ConfigurationProperty("description")]
        public ResourceStringElement Description
        {
            get { return (ResourceStringElement)this["description"]; }
            set { this["description"] = value; }
        }

        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            // Always returning true means a section with only default values is still written as
            // an empty tag and not dropped on save.
            if (writer != null)
            {
                writer.WriteStartElement(ElementName);
            }
            base.SerializeElement(writer, serializeCollectionKey);
            if (writer != null)
            {
                writer.WriteEndElement();
            }
            return true;
        }

        public override string ToString()
        {
            return ElementName;
        }

        public abstract string ElementName { get; }

        /// <summary>
        /// True only for the same instance, so two sections with equal values stay separate entries
        /// in a collection keyed by the element itself.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
