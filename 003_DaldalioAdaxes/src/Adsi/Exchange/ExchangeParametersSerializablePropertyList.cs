/*
 * The base list writes and reads its property entries first, and this class adds two values after
 * them. In binary form they go through GetObjectData and the deserialization constructor. In XML
 * form, WriteXml appends two elements after the base output, and ReadChildXmlElement picks them
 * out of the child elements that the base class's reading loop hands it. Parameter containers call
 * SetAdditionalData while saving and GetAdditionalData while loading.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// A serializable property list that carries Exchange mail parameters: besides the property
    /// entries it holds the type of the mail parameters and the one slot of additional data that the
    /// parameter containers fill while they save and read while they load. Both travel with the list
    /// in its binary and in its XML form.
    /// </summary>
    [Serializable]
    [XmlSchemaProvider("GetSchema")]
    internal class ExchangeParametersSerializablePropertyList : AdmSerializablePropertyList, IExchangeParametersPropertyList
    {
        /// <summary>
        /// Entry names in the binary form; GetObjectData and the deserialization constructor must
        /// use the same strings.
        /// </summary>
        private const string sNameMailParametersType = "MailParametersType";
        private const string sNameAdditionalData = "AdditionalData";
        /// <summary>
        /// Local names of the XML elements, both in the AdaxesCoreNs namespace.
        /// </summary>
        private const string elementMailParametersType = "mailParametersType";
        private const string elementAdditionalData = "additionalData";

        /// <summary>
        /// Kept as an int in both forms, so any integer round-trips even if no enum member has that
        /// value.
        /// </summary>
        private ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParametersType;

        private object additionalData;

        public ExchangeParametersSerializablePropertyList()
        {
        }

        /// <summary>
        /// The deserialization constructor reads the entries GetObjectData wrote; GetInt32 throws a
        /// SerializationException when the entry is missing.
        /// </summary>
        protected ExchangeParametersSerializablePropertyList(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.mailParametersType = (ADM_EXCHANGE_MAILPARAMSTYPE_ENUM)info.GetInt32(sNameMailParametersType);
            this.additionalData = info.GetValue(sNameAdditionalData, typeof(object));
        }

        #region IExchangeParametersPropertyList Members

        public ADM_EXCHANGE_MAILPARAMSTYPE_ENUM MailParametersType
        {
            get { return this.mailParametersType; }
            set { this.mailParametersType = value; }
        }

        public void SetAdditionalData(object additionalDataArg)
        {
            this.additionalData = additionalDataArg;
        }

        public object GetAdditionalData()
        {
            return this.additionalData;
        }

        #endregion

        #region Serialization

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Cast to int so that GetInt32 can read it back.
            info.AddValue(sNameMailParametersType, (int)this.mailParametersType);
            info.AddValue(sNameAdditionalData, this.additionalData);
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);

            writer.WriteStartElement(elementMailParametersType, XmlSerializationHelper.AdaxesCoreNs);
            // For example, a type with value 2 is written as "2"; the invariant culture matches
            // the int.Parse call used on read.
            writer.WriteString(((int)this.mailParametersType).ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // The element is left out when the value is null; on read, a missing element leaves
            // the field as it was.
            if (this.additionalData != null)
            {
                writer.WriteStartElement(elementAdditionalData, XmlSerializationHelper.AdaxesCoreNs);
                XmlSerializationHelper.SerializeObject(this.additionalData, writer);
                writer.WriteEndElement();
            }
        }

        protected override void ReadChildXmlElement(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Each element is read up to its own end tag, where the reading loop of the base class
            // goes on from.
            if (reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNs && reader.LocalName == elementMailParametersType)
            {
                // An empty element such as <mailParametersType/> leaves the type unchanged.
                if (!reader.IsEmptyElement)
                {
                    int depth = reader.Depth;
                    string text = string.Empty;
                    // Joins all text nodes up to the closing tag at the element's own depth and
                    // stops on that tag.
                    while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                            text += reader.Value;
                    }

                    // Text that is not an integer makes int.Parse throw a FormatException. There
                    // is no range check, so "7" becomes enum value 7.
                    this.mailParametersType = (ADM_EXCHANGE_MAILPARAMSTYPE_ENUM)int.Parse(text, CultureInfo.InvariantCulture);
                }

                return;
            }

            if (reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNs && reader.LocalName == elementAdditionalData)
            {
                if (!reader.IsEmptyElement)
                {
                    int depth = reader.Depth;
                    // Steps past the start tag and any whitespace to the first child; only an
                    // element child is deserialized, so text content is ignored.
                    reader.Read();
                    reader.MoveToContent();
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        this.additionalData = XmlSerializationHelper.DeserializeObject(reader, false);
                    }

                    // The test runs before Read, so a reader that is already on the closing tag
                    // stays there and is not moved past it.
                    while (!(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth) && reader.Read())
                    {
                    }
                }

                return;
            }

            // Elements this class does not own go to the base class.
            base.ReadChildXmlElement(reader);
        }

        /// <summary>
        /// Named by the XmlSchemaProvider attribute; hides the base method with new but returns the
        /// base list's schema.
        /// </summary>
        public static new XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            return AdmSerializablePropertyList.GetSchema(schemas);
        }

        #endregion
    }
}
