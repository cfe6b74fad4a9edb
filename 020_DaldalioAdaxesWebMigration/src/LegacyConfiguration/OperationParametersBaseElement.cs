/*
 * Defines the shared base for operation-parameter configuration elements. On write it adds a
 * "type" attribute holding the runtime class name, and on read it accepts that attribute. Public
 * Serialize and Deserialize add null checks around the protected ConfigurationElement methods.
 * Reset overwrites this instance with the subclass's defaults by passing GetDefault's result to
 * CopyTo.
 */
using System;
using System.Configuration;
using System.Xml;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public abstract class OperationParametersBaseElement : ConfigurationElement
    {
        private const string TypeAttributeName = "type";

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // SerializeElement always writes this attribute, so reading it back must not fail as
            // unrecognized; returning true marks it as handled.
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

            // Uses the runtime type, so a subclass writes its own full type name, not this base
            // class's.
            writer.WriteAttributeString(TypeAttributeName, this.GetType().ToString());

            return base.SerializeElement(writer, serializeCollectionKey);
        }

        public abstract object GetDeepCopy();

        public abstract bool IsDefault();

        public abstract object GetDefault();

        public abstract void CopyTo(object destination);

        public bool IsParametersModified()
        {
            return base.IsModified();
        }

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

        /// <summary>
        /// GetDefault must return an OperationParametersBaseElement, or this cast throws
        /// InvalidCastException.
        /// </summary>
        public void Reset()
        {
            ((OperationParametersBaseElement)this.GetDefault()).CopyTo(this);
        }
    }
}
