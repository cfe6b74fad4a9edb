/*
 * Maps modification modes to the XML values add, replace and delete; None, the zero default, has
 * no XML name.
 */
namespace Daldalio.Spml2Library.Messages.Core
{
    using System.Xml.Serialization;

    public enum ModificationMode
    {
        None,

        [XmlEnum(Name ="add")]
        Add,

        [XmlEnum(Name ="replace")]
        Replace,

        [XmlEnum(Name ="delete")]
        Delete
    }
}
