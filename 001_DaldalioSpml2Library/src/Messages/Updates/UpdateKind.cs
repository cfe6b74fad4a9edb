/*
 * Maps update kinds to their lowercase XML names; with no None member, Add is the zero default.
 */
namespace Daldalio.Spml2Library.Messages.Updates
{
    using System.Xml.Serialization;

    public enum UpdateKind
    {
        [XmlEnum(Name ="add")]
        Add,

        [XmlEnum(Name ="modify")]
        Modify,

        [XmlEnum(Name ="delete")]
        Delete,

        [XmlEnum(Name ="capability")]
        Capability
    }
}
