/*
 * Extra data for the UserAccountControl property: a single int of flags for which permissions are
 * missing.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;

    [Serializable]
    public class UserAccountControlExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "UserAccountControlData";

        public int NoPermissionFlags { get; set; }
    }
}
