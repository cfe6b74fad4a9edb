using System.Xml;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// Represents an element of the open content of an SPML element (as defined by the schema 
    /// as <c>xsd:any</c>).
    /// </summary>
    /// <remarks>
    /// Implementing this interface significantly reduces overhead associated with marshalling
    /// of the open content element.
    /// </remarks>
    public interface IOpenContentElement
    {
        /// <summary>
        /// Serializes this <see cref="IOpenContentElement"/> instance into
        /// the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="XmlWriter"/> to serialize to.
        /// </param>
        void ToXml(XmlWriter writer);
    }
}
