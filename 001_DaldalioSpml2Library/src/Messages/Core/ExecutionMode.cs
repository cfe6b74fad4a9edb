/*
 * Maps an operation's execution mode to lowercase XML names; None, the zero default, has no XML
 * name.
 */
namespace Daldalio.Spml2Library.Messages.Core
{
    using System.Xml.Serialization;

    public enum ExecutionMode
    {
        None,

        [XmlEnum(Name = "asynchronous")]
        Asynchronous,

        [XmlEnum(Name = "synchronous")]
        Synchronous
    }
}
