namespace Daldalio.Adaxes.Web.Profile
{
    /// <summary>
    /// Represents reasons of current user bind failure
    /// </summary>
    public enum BindCurrentUserFailureReason
    {
        /// <summary>
        /// There is no failure reason
        /// </summary>
        None = 0,
        /// <summary>
        /// <para>User from unmanaged domain</para>
        /// </summary>
        UserFromUnmanagedDomain,
        /// <summary>
        /// <para>User is service admin from unmanaged domain</para>
        /// </summary>
        UserIsServiceAdminFromUnmanagedDomain,
        /// <summary>
        /// <para>User is invisible for himself</para>
        /// </summary>
        UserIsInvisibleForHimself,
        /// <summary>
        /// <para>User is not authenticated</para>
        /// </summary>
        UserIsNotAuthenticated,
    }
}
