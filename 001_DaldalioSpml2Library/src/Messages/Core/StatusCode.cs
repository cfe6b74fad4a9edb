/*
 * Maps response status to the XML names success, failure and pending; Success is the zero default.
 */
namespace Daldalio.Spml2Library.Messages.Core
{
    using System.Xml.Serialization;

    public enum StatusCode
    {
        [XmlEnum(Name = "success")]
        Success,
        [XmlEnum(Name = "failure")]
        Failure,
        [XmlEnum(Name = "pending")]
        Pending
    }
}
