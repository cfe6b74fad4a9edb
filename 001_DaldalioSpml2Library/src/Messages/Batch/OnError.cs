/*
 * Choices for handling a batch error, written to XML as "resume" or "exit".
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Batch
{
    public enum OnError
    {
        [XmlEnum(Name = "resume")]
        Resume,
        [XmlEnum(Name = "exit")]
        Exit
    }
}
