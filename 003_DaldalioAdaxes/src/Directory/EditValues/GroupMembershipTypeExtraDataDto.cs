/*
 * Extra data for a group membership type property. It flags missing permissions for changing the
 * update schedule and the membership rules.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;

    [Serializable]
    public class GroupMembershipTypeExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "GroupMembershipTypeExtraData";

        public bool NoPermsForUpdateSchedule { get; set; }

        public bool NoPermsForMembershipRules { get; set; }
    }
}
