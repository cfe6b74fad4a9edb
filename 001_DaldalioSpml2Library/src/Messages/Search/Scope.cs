/*
 * Maps search scopes to the XML names pso, oneLevel and subTree; None, the zero default, has no
 * XML name.
 */
namespace Daldalio.Spml2Library.Messages.Search
{
    using System.Xml.Serialization;

    public enum Scope
    {
        None,

        [XmlEnum(Name ="pso")]
        Pso,

        [XmlEnum(Name ="oneLevel")]
        OneLevel,

        [XmlEnum(Name ="subTree")]
        SubTree
    }
}
