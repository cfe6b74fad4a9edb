/*
 * Carries side data for one Exchange parameter in XML: an optional name attribute, an optional COM
 * exception from reading the value, and an optional default value that is already serialized as
 * text. ExchangeParameter attaches it to a property list in SaveToPropertyList and reads it back
 * in LoadFromPropertyList. ReadXml reads the name from the start element, then walks the child
 * nodes until it reaches its own matching end element. Each child element goes to
 * ReadChildElement, and other nodes are stepped over.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	[XmlSchemaProvider("GetSchema")]
	internal class ExchangeParameterAdditionalData: IXmlSerializable
	{
		#region Class members.
			#region Private fields.
		private string name;
		private DirectoryComException getValueException;
		private string serializedDefaultValue;
				
		private const string XsdType = "ExchangeParameterAdditionalData";
		private const string GetValueExceptionXmlElement = "getValueException";
		private const string DefaultValueXmlElement = "defaultValue";
		private const string NameXmlAttribute = "name";
			#endregion

			#region Public static methods.
		/// <summary>
		/// The static method named by XmlSchemaProvider; it registers the core schema and names
		/// this type's XSD type.
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			#region Preconditions
			if (schemas == null) 
				throw new ArgumentNullException("schemas");
			#endregion

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesXmlNamespace);
		}
			#endregion
		
			#region IXmlSerializable Members
		public XmlSchema GetSchema()
		{
			// Returns null because the schema comes from the static GetSchema through the
			// XmlSchemaProvider attribute.
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			#region Preconditions
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			#endregion

			// The name is read while the reader is still on the start element, since attributes
			// belong to it.
			name = XmlSerializationHelper.ReadStringAttribute(reader, NameXmlAttribute, null, false);

			// An empty element has no children, so only the name is read.
			if (!reader.IsEmptyElement)
			{
				// Saved so that the loop can recognise this element's own end tag among nested
				// ones.
				string myName = reader.LocalName;
				string myNamespace = reader.NamespaceURI;
				reader.ReadStartElement();

				while (!reader.EOF)
				{
					reader.MoveToContent();
					XmlNodeType nt = reader.NodeType;
					// The loop stops on the matching end element, and the reader is left on that
					// node.
					if ((nt == XmlNodeType.EndElement && reader.LocalName == myName && 
						reader.NamespaceURI == myNamespace))
						break;
					if (nt == XmlNodeType.Element)
					{
						ReadChildElement(reader);
					}
					else
					{
						// Text, whitespace and other non-element nodes are stepped over one at a
						// time.
						reader.Read();
					}
				}
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			#region Preconditions
			if (writer == null)
				throw new ArgumentNullException("writer");
			#endregion

			// A null or empty name is not written.
			if (!string.IsNullOrEmpty(name))
			{
				writer.WriteAttributeString(NameXmlAttribute, null, name);
			}
			
			if (getValueException != null)
			{
				writer.WriteStartElement(GetValueExceptionXmlElement, XmlSerializationHelper.AdaxesXmlNamespace);
				XmlSerializationHelper.WriteComException(writer, getValueException);
				writer.WriteEndElement();
			}

			// Only null is left out, so an empty default text is still written as an empty
			// element.
			if (serializedDefaultValue != null)
			{
				writer.WriteElementString(DefaultValueXmlElement, XmlSerializationHelper.AdaxesXmlNamespace, 
					serializedDefaultValue);
			}
		}
			#endregion

			#region Public methods.
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public DirectoryComException GetValueException
		{
			get { return getValueException; }
			set { getValueException = value; }
		}

		public string SerializedDefaultValue
		{
			get { return serializedDefaultValue; }
			set { serializedDefaultValue = value; }
		}
			#endregion
			#endregion

		#region Private methods.
		private void ReadChildElement(XmlReader reader)
		{
			if (reader.LocalName == GetValueExceptionXmlElement &&
				reader.NamespaceURI == XmlSerializationHelper.AdaxesXmlNamespace)
			{
				// The reader is then moved on to the next content node, so the loop in ReadXml
				// sees the following sibling.
				getValueException = XmlSerializationHelper.ReadComException(reader);
				reader.Read();
				reader.MoveToContent();
				return;
			}
			if (reader.LocalName == DefaultValueXmlElement &&
				reader.NamespaceURI == XmlSerializationHelper.AdaxesXmlNamespace)
			{
				// ReadElementString reads the whole element, end tag included, so no further Read
				// is needed here.
				serializedDefaultValue = reader.ReadElementString();
				return;
			}
			// Unknown element: skip it so the reading loop advances.
			reader.Skip();
		}
		#endregion
	}
}
