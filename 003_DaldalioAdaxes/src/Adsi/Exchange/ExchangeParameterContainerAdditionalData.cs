/*
 * Holds the extra settings saved alongside a container of Exchange parameters and converts them to
 * and from XML through IXmlSerializable. These settings are an optional name, a
 * modification-enabled flag, and per-parameter data keyed by parameter name. ReadXml reads the
 * attributes first, then walks the element's content and passes each child element to
 * ReadChildElement, which turns childParameter elements into dictionary entries. WriteXml mirrors
 * this: attributes first, then one childParameter wrapper per entry. The attribute and child steps
 * are virtual, so a derived type can add its own data and report its own schema type through
 * XsdTypeName.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;


[Serializable]
[XmlSchemaProvider("GetSchema")]
internal class ExchangeParameterContainerAdditionalData : IXmlSerializable
{
    private string name;
    private bool modificationEnabled;
    /// <summary>
    /// Schema type name written as xsi:type, unless a derived type overrides XsdTypeName.
    /// </summary>
    private const string XsdType = "ExchangeParameterContainerAdditionalData";
    private const string Version = "1.0";
    private const string ModificationEnabledXmlAttribute = "modificationEnabled";
    private const string NameXmlAttribute = "name";
    private const string ChildParameterXmlElement = "childParameter";
    private const string NamespaceUri = "http://adaxes.example/adaxes";

    /// <summary>
    /// The ordinal comparer makes keys case-sensitive, so "Size" and "size" would be separate
    /// entries.
    /// </summary>
    private Dictionary<string, ExchangeParameterAdditionalData> childParameterDataItems =
        new Dictionary<string, ExchangeParameterAdditionalData>(StringComparer.Ordinal);


    /// <summary>
    /// This is the method named by the XmlSchemaProvider attribute; it registers the shared core
    /// schema in the set and returns the qualified type name the serializer uses for this class,
    /// and a null set throws.
    /// </summary>
    public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
    {
        if (schemas == null)
            throw new ArgumentNullException("schemas");

        schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

        return new XmlQualifiedName(XsdType, NamespaceUri);
    }

    /// <summary>
    /// Returns null because the schema comes from the static provider method above.
    /// </summary>
    public XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(XmlReader reader)
    {
        if (reader == null)
            throw new ArgumentNullException("reader");

        if (reader.NodeType != XmlNodeType.Element)
            throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

        ReadXmlAttributes(reader);

        // An empty element such as <x name="a"/> has no content or end tag, so only its attributes
        // are read.
        if (!reader.IsEmptyElement)
        {
            // Name and namespace are captured before ReadStartElement moves off the element, so
            // the loop can recognise this element's own end tag and stop there.
            string localName = reader.LocalName;
            string namespaceUri = reader.NamespaceURI;
            reader.ReadStartElement();

            while (!reader.EOF)
            {
                // MoveToContent skips whitespace, comments and processing instructions, so the
                // checks below see an element or an end tag.
                reader.MoveToContent();

                if (reader.NodeType == XmlNodeType.EndElement &&
                    reader.LocalName == localName &&
                    reader.NamespaceURI == namespaceUri)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                    ReadChildElement(reader);
                else
                    reader.Read();
            }
        }
    }

    public void WriteXml(XmlWriter writer)
    {
        if (writer == null)
            throw new ArgumentNullException("writer");

        WriteXmlAttributes(writer);
        WriteChildElements(writer);
    }


    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public bool ModificationEnabled
    {
        get { return modificationEnabled; }
        set { modificationEnabled = value; }
    }

    public Dictionary<string, ExchangeParameterAdditionalData> ChildParameterDataItems
    {
        get { return childParameterDataItems; }
    }

    protected virtual string XsdTypeName
    {
        get { return XsdType; }
    }


    protected virtual void ReadXmlAttributes(XmlReader reader)
    {
        if (reader == null)
            throw new ArgumentNullException("reader");

        name = XmlSerializationHelper.ReadStringAttribute(
            reader, NameXmlAttribute, null, false);

        modificationEnabled = XmlSerializationHelper.ReadBoolAttribute(
            reader, ModificationEnabledXmlAttribute, null, false);
    }

    /// <summary>
    /// This is called with the reader on a child start element, and it must always advance the
    /// reader, or the loop in ReadXml would revisit the same node forever.
    /// </summary>
    protected virtual void ReadChildElement(XmlReader reader)
    {
        if (reader == null)
            throw new ArgumentNullException("reader");

        if (reader.LocalName == ChildParameterXmlElement &&
            reader.NamespaceURI == NamespaceUri)
        {
            var childParameterData = new ExchangeParameterAdditionalData();
            childParameterData.ReadXml(reader);
            // Advances the reader once more after the child has read itself, before the next pass
            // of the loop in ReadXml.
            reader.Read();

            // Entries without a name cannot be keyed and are dropped; for a repeated name, the
            // first entry read is kept and later ones are discarded.
            if (string.IsNullOrEmpty(childParameterData.Name))
                return;

            if (childParameterDataItems.ContainsKey(childParameterData.Name))
                return;

            childParameterDataItems.Add(childParameterData.Name, childParameterData);
        }
        else
        {
            // Elements with other names or namespaces are not interpreted; only the reader
            // position moves.
            reader.Read();
        }
    }

    protected virtual void WriteXmlAttributes(XmlWriter writer)
    {
        if (writer == null)
            throw new ArgumentNullException("writer");

        XmlSerializationHelper.WriteVersionAttribute(writer, Version);

        // Uses the virtual XsdTypeName so a derived class writes its own xsi:type.
        var xsiType = new XmlQualifiedName(XsdTypeName, NamespaceUri);
        XmlSerializationHelper.WriteXsiTypeAttribute(writer, xsiType);

        // The flag is written even when false, while the name is omitted when null or empty.
        XmlSerializationHelper.WriteBoolAttribute(
            writer, ModificationEnabledXmlAttribute, null, modificationEnabled);

        if (!string.IsNullOrEmpty(name))
            writer.WriteAttributeString(NameXmlAttribute, null, name);
    }

    protected virtual void WriteChildElements(XmlWriter writer)
    {
        if (writer == null)
            throw new ArgumentNullException("writer");

        // Each entry gets its own childParameter wrapper, in dictionary enumeration order; the key
        // itself is not written here, only what the entry's own WriteXml produces.
        foreach (var item in childParameterDataItems)
        {
            writer.WriteStartElement(ChildParameterXmlElement, NamespaceUri);
            item.Value.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
}
