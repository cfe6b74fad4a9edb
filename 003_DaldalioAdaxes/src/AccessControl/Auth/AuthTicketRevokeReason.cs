namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Specifies why an authentication ticket has been revoked.
    /// </summary>
    public enum AuthTicketRevokeReason
    {
        /// <summary>
        /// The values are explicit and may be stored or sent, so add new members rather than
        /// renumbering these.
        /// </summary>
        ExplicitRevoke = 0,
        AccountDisabled = 1,
        AccountExpired = 2,
        PasswordReset = 3,
        PasswordMustBeChanged = 4,
    }
}
