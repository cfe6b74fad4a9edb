/*
 * Contract for reading an object from XML and writing one to XML.
 */
namespace Daldalio.Spml2Library.Provider
{
    using System.Xml;

    public interface ISpmlMarshaller
    {
        object DeserializeObject(XmlReader input);

        void SerializeObject(object value, XmlWriter output);
    }
}
