/*
 * Stores a key and a string value, and maps them to one XML element: the key goes into its "key"
 * attribute and the value into its text content. ReadXml and WriteXml are the two halves of that
 * mapping.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
  /// <summary>
  /// A simple name/value pair (a KeyValuePair analog).
  /// </summary>
  [Serializable]
  public class AdmWebUIKeyStringItem : IAdmWebUIKeyStringItem, IXmlSerializable
  {
    /// <summary>
    /// Returns null.
    /// </summary>
    public XmlSchema GetSchema()
    {
      return null;
    }

    public virtual void ReadXml(XmlReader reader)
    {
      if (reader == null)
        throw new ArgumentNullException("reader");
      // The reader must sit on the element itself, because both the attribute read and
      // ReadElementString work on the current node.
      if (reader.NodeType != XmlNodeType.Element)
        throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

      // A missing key attribute becomes an empty string, so Key is not left null after reading.
      Key = XmlSerializationHelper.ReadStringAttribute(reader, keyAttrName, null, true) ?? string.Empty;

      if (reader.IsEmptyElement)
      {
        // A self-closing element has no text to read, so the reader only moves past it and Value
        // keeps its current value.
        reader.Read();
        return;
      }
      itemValue = reader.ReadElementString();
    }

    public virtual void WriteXml(XmlWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      writer.WriteAttributeString(keyAttrName, Key);
      // A null Value writes no text at all.
      if (itemValue != null)
        writer.WriteString(Value);
    }

    /// <summary>
    /// Gets or sets the key value.
    /// </summary>
    public string Key
    {
      get { return itemKey; }
      set { itemKey = value; }
    }

    /// <summary>
    /// Gets or sets the value
    /// </summary>
    public string Value
    {
      get { return itemValue; }
      set { itemValue = value; }
    }

    private string itemKey = string.Empty;
    private string itemValue;

    private const string keyAttrName = "key";
  }
}
