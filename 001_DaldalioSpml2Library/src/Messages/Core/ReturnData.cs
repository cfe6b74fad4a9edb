/*
 * Maps returned-data levels to XML names; with no None member, Identifier is the zero default.
 */
namespace Daldalio.Spml2Library.Messages.Core
{
    using System.Xml.Serialization;

    public enum ReturnData
    {
        [XmlEnum(Name ="identifier")]
        Identifier,

        [XmlEnum(Name = "data")]
        Data,

        [XmlEnum(Name = "everything")]
        Everything
    }
}
