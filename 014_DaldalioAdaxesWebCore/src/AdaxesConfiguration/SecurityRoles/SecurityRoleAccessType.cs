namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles
{
    /// <summary>
    /// Access type values.
    /// </summary>
    public enum SecurityRoleAccessType
    {
        /// <summary>
        /// ACCESS_ALLOWED_ACE_TYPE
        /// winnt.h: The caller has access rights to the specified object.
        /// </summary>
        Allow = 0,

        /// <summary>
        /// ACCESS_DENIED_ACE_TYPE
        /// winnt.h: The caller does not have access rights to the specified object.
        /// </summary>
        Deny = 1,
    }
}
