namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    /// <summary>
    /// Indicates type of group membership.
    /// </summary>
    public enum GroupMembershipType
    {
        /// <summary>
        /// The object explicitly assigned to the group.
        /// </summary>
        Assigned,

        /// <summary>
        /// The object is a member of the group by application or evaluation of group auto update settings.
        /// </summary>
        RuleBased
    }
}
