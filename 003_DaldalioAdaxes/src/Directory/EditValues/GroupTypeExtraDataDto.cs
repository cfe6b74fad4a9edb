/*
 * Extra data for a group type property: whether the group is built-in, and an optional scope it
 * cannot be converted to.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using Models;

    [Serializable]
    public class GroupTypeExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "GroupTypeExtraData";

        public bool Builtin { get; set; }

        public DirectoryGroupScope? CantConvertTo { get; set; }
    }
}
