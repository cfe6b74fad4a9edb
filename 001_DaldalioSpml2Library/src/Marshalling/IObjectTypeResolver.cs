using System;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>
    /// Provides SPML object type resolution.
    /// </summary>
    public interface IObjectTypeResolver
    {
        /// <summary>
        /// Resolves the specified SPML element name and namespace URI
        /// to a .NET type of the corresponding SPML object.
        /// </summary>
        /// <param name="name">
        /// The value of <see cref="System.Xml.XmlReader.LocalName"/> of the element being processed.
        /// </param>
        /// <param name="namespaceUri">
        /// The value of <see cref="System.Xml.XmlReader.NamespaceURI"/> of the element being processed.
        /// </param>
        /// <returns>
        /// The <see cref="System.Type"/> object of the resolved SPML object type or
        /// <see langword="null"/> if the type cannot be resolved.
        /// </returns>
        Type Resolve(String name, String namespaceUri);
    }
}
