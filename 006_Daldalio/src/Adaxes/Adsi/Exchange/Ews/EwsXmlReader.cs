using System;
using System.Xml;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// Reads an Exchange Web Services reply: a forward-only XML reader with helpers that read an
/// element's text as a string or an enum value and test for the end of an element by namespace.
/// </summary>
internal sealed class EwsXmlReader
{
    private const string AutodiscoverNamespaceUri = "http://schemas.microsoft.com/exchange/2010/Autodiscover";

    private readonly XmlReader reader;

    public EwsXmlReader(XmlReader reader)
    {
        this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
    }

    public XmlNodeType NodeType => this.reader.NodeType;

    public string LocalName => this.reader.LocalName;

    public bool Read()
    {
        return this.reader.Read();
    }

    /// <summary>
    /// Reads the text of the current element and moves past its end.
    /// </summary>
    public string ReadElementValue()
    {
        return this.reader.ReadElementContentAsString();
    }

    /// <summary>
    /// Reads the text of the current element as a value of T (an enum name or a value the
    /// culture-invariant conversion understands) and moves past its end.
    /// </summary>
    public T ReadElementValue<T>()
    {
        string value = this.ReadElementValue();
        if (typeof(T).IsEnum)
        {
            return (T)Enum.Parse(typeof(T), value, false);
        }
        return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Tells whether the reader stands on the end tag of the named element in the given namespace.
    /// </summary>
    public bool IsEndElement(XmlNamespace xmlNamespace, string localName)
    {
        return this.reader.NodeType == XmlNodeType.EndElement
            && this.reader.LocalName == localName
            && this.reader.NamespaceURI == GetNamespaceUri(xmlNamespace);
    }

    private static string GetNamespaceUri(XmlNamespace xmlNamespace)
    {
        switch (xmlNamespace)
        {
            case XmlNamespace.Autodiscover:
                return AutodiscoverNamespaceUri;
            default:
                throw new ArgumentOutOfRangeException(nameof(xmlNamespace));
        }
    }
}
