using System.Collections.Generic;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// Represents a container for open content of an SPML element (as defined by the schema as 
    /// <c>xsd:any</c> and <c>xsd:anyAttribute</c>).
    /// </summary>
    public interface IOpenContentContainer
    {
        /// <summary>
        /// Gets the collection of <see cref="OpenContentAttribute"/> instances.
        /// </summary>
        /// <returns>
        /// The collection of <see cref="OpenContentAttribute"/> instances.
        /// </returns>
        IList<OpenContentAttribute> OpenContentAttributes { get; }
        /// <summary>
        /// Gets the collection of open content <see cref="IOpenContentElement"/> instances.
        /// </summary>
        /// <returns>
        /// The collection of open content <see cref="IOpenContentElement"/> instances.
        /// </returns>
        IList<IOpenContentElement> OpenContentElements { get; }
    }
}
