using System;
using System.Configuration;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Base of the per-operation parameter elements of the configuration. The concrete runtime type
    /// name is written into a "type" attribute so the element can be recreated as the right subclass
    /// when read back.
    /// </summary>
    public abstract class OperationParametersBaseElement : ConfigurationElement
    {
        private const string TypeAttributeName = "type";

        /// <summary>
        /// The "type" attribute is bookkeeping written by SerializeElement, not a configuration
        /// property, so it is accepted and ignored here. Any other unknown attribute still goes to
        /// the base handling, which rejects it.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            if (StringComparer.Ordinal.Equals(name, TypeAttributeName))
            {
                return true;
            }

            return base.OnDeserializeUnrecognizedAttribute(name, value);
        }

        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Written before the base attributes so every serialized element carries its concrete
            // type name, even when nothing else is serialized.
            writer.WriteAttributeString(TypeAttributeName, this.GetType().ToString());

            return base.SerializeElement(writer, serializeCollectionKey);
        }

        /// <summary>Returns a copy of this element that shares no state with it.</summary>
        public abstract object GetDeepCopy();

        /// <summary>Tells whether the element holds the default parameters.</summary>
        public abstract bool IsDefault();

        /// <summary>Returns an element with the default parameters.</summary>
        public abstract object GetDefault();

        /// <summary>Copies the parameters onto the given element.</summary>
        public abstract void CopyTo(object destination);

        public bool IsParametersModified()
        {
            return base.IsModified();
        }

        /// <summary>
        /// Reads this element from a reader positioned on its XML element, without treating any
        /// attribute as a collection key.
        /// </summary>
        public void Deserialize(XmlReader xmlReader)
        {
            if (xmlReader == null)
            {
                throw new ArgumentNullException("xmlReader");
            }

            this.DeserializeElement(xmlReader, false);
        }

        public void Serialize(XmlWriter xmlWriter)
        {
            if (xmlWriter == null)
            {
                throw new ArgumentNullException("xmlWriter");
            }

            this.SerializeElement(xmlWriter, false);
        }
    }
}
