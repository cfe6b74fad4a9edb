using System;
using System.Xml;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages {
  /// <summary>
  ///   An OpenContentElement that represents a raw XML fragment.
  /// </summary>
  /// <remarks>
  ///   If the contents of an <see cref="Core.Extensible"/> cannot be
  ///   represented as a <see cref="OpenContentElement"/>, one must use
  ///   an instance of <see cref="CustomOpenContentElement"/>.
  /// </remarks>
  public class CustomOpenContentElement : OpenContentElement {
    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="CustomOpenContentElement"/> class
    ///   with the given raw XML data.
    /// </summary>
    /// <param name="xmlData">
    ///   <para>
    ///     A raw XML data.
    ///   </para>
    /// </param>
    /// <exception cref="ArgumentException">
    ///   <para>
    ///     The value of <paramref name="xmlData"/> is <c>null</c> or an empty
    ///     string (&quot;&quot;).
    ///   </para>
    /// </exception>
    public CustomOpenContentElement(string xmlData) {
      // A null or empty fragment is rejected, so ToXml always has text to write.
      ExceptionHelper.ThrowIfNullOrEmpty(xmlData, "xmlData");

      this.xmlData = xmlData;
    }

    /// <summary>
    ///   Writes the raw XML data to the given writer.
    /// </summary>
    /// <param name="writer">
    ///   <para>
    ///     The writer to write the XML data to.
    ///   </para>
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///   <para>
    ///     The value of <paramref name="writer"/> is <c>null</c>.
    ///   </para>
    /// </exception>
    public override void ToXml(XmlWriter writer) {
      if (writer == null) {
        throw new ArgumentNullException("writer");
      }
      // WriteRaw writes the text as it is, with no escaping or checking. The fragment must already
      // be well-formed XML that fits at the writer's current position.
      writer.WriteRaw(XmlData);
    }

    /// <summary>
    ///   Gets the raw XML data.
    /// </summary>
    /// <value>
    ///   <para>
    ///     The <see cref="string"/> representing raw XML data.
    ///   </para>
    /// </value>
    public string XmlData {
      get { return xmlData; }
    }

    /// <summary>
    /// The fragment is fixed at construction and cannot be replaced.
    /// </summary>
    private readonly string xmlData;
  }
}
