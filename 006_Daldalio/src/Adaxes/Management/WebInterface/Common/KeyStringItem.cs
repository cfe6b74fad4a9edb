/*
 * Stores a key/value string pair in custom XML: the key as a "key" attribute and the value as the
 * element's text. A missing key attribute is read as an empty string, so Key starts and reads back
 * as empty rather than null.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class KeyStringItem : IXmlSerializable
    {
        private const string keyAttrName = "key";

        private string itemKey = string.Empty;
        private string itemValue;

        public string Key
        {
            get => itemKey;
            set => itemKey = value;
        }

        public string Value
        {
            get => itemValue;
            set => itemValue = value;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The reader must be positioned on an element. An empty element leaves Value as it was,
        /// which is null for a new item, and advances the reader past it. Otherwise
        /// ReadElementString reads the text content and moves past the end tag.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));
            }

            Key = XmlSerializationHelper.ReadStringAttribute(reader, keyAttrName,
                null) ?? String.Empty;

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            itemValue = reader.ReadElementString();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // The key attribute is always written. A null Value writes no text, so the element
            // reads back as empty and Value stays null.
            writer.WriteAttributeString(keyAttrName, Key);

            if (itemValue != null)
            {
                writer.WriteString(Value);
            }
        }
    }
}
