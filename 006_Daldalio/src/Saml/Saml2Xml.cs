using System.Globalization;
using System.Xml;

namespace Daldalio.Saml;

/// <summary>
/// XML names and helpers shared by the SAML 2.0 messages: the protocol and assertion namespaces,
/// message IDs and instants.
/// </summary>
internal static class Saml2Xml
{
	public const string ProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";
	public const string AssertionNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";
	public const string ProtocolPrefix = "saml2p";
	public const string AssertionPrefix = "saml2";
	public const string Version = "2.0";

	/// <summary>A new message ID; an XML ID may not start with a digit.</summary>
	public static string NewId()
	{
		return "id" + Guid.NewGuid().ToString("N");
	}

	/// <summary>An instant in the xs:dateTime UTC form SAML uses.</summary>
	public static string FormatInstant(DateTime instant)
	{
		return instant.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
	}

	public static DateTime ParseInstant(string value)
	{
		return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
	}

	/// <summary>
	/// Loads a SAML message; DTDs are refused and whitespace is kept, as signature checks need.
	/// </summary>
	public static XmlDocument Load(string xml)
	{
		if (string.IsNullOrEmpty(xml))
		{
			throw new ArgumentNullException(nameof(xml));
		}

		var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
		var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
		using (var stringReader = new StringReader(xml))
		using (var reader = XmlReader.Create(stringReader, settings))
		{
			document.Load(reader);
		}
		return document;
	}

	/// <summary>The root element of a message, checked to be the expected SAML protocol element.</summary>
	public static XmlElement GetRoot(XmlDocument document, string localName)
	{
		XmlElement root = document.DocumentElement;
		if (root == null || root.LocalName != localName || root.NamespaceURI != ProtocolNamespace)
		{
			throw new FormatException("The XML is not a SAML 2.0 " + localName + " message.");
		}
		return root;
	}

	/// <summary>The first child element of the given name, or null.</summary>
	public static XmlElement GetChild(XmlElement parent, string localName, string namespaceUri)
	{
		foreach (XmlNode node in parent.ChildNodes)
		{
			if (node is XmlElement element && element.LocalName == localName && element.NamespaceURI == namespaceUri)
			{
				return element;
			}
		}
		return null;
	}

	/// <summary>The Issuer child of a message or assertion, or null.</summary>
	public static EntityId ReadIssuer(XmlElement parent)
	{
		XmlElement issuer = GetChild(parent, "Issuer", AssertionNamespace);
		return issuer == null ? null : new EntityId(issuer.InnerText.Trim());
	}

	/// <summary>Text of the message as a string without the XML declaration.</summary>
	public static string ToXml(XmlDocument document)
	{
		return document.DocumentElement.OuterXml;
	}
}
