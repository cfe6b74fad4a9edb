using System;
using System.Xml;
using Daldalio.Spml2Library.Configuration;

namespace Daldalio.Spml2Library.Provider
{
    /// <summary>
    /// Base abstract class for marshalling objects (serializing/deserializing
    /// an object-to/object-from an XML document).
    /// </summary>
    public abstract class SpmlMarshaller : ISpmlMarshaller, IConfigurableObject
    {
        #region ISpmlMarshaller Members

        /// <summary>
        /// Deserializes a single object from the input XML document.
        /// </summary>
        /// <param name="input">The XML input used to read an object.</param>
        /// <returns>
        /// An instance of deserialized object (normally it
        /// implements interface <see cref="object"/>).
        /// </returns>
        public abstract object DeserializeObject(XmlReader input);

        /// <summary>
        /// Serializes a single object into the output XML document.
        /// </summary>
        /// <param name="value">The object to serialize.</param>
        /// <param name="output">The output XML document that serialized
        /// object will be written into.</param>
        /// <exception cref="ArgumentNullException">
        /// Input argument <paramref name="value"/> is <c>null</c> OR
        /// <paramref name="output"/> is <c>null</c>.
        /// </exception>
        public abstract void SerializeObject(object value, XmlWriter output);

        #endregion

        #region IConfigurableObject Members

        /// <inheritdoc />
        public virtual void Configure(InitObjectElement configurationElement)
        {
        }
        #endregion
    }
}
