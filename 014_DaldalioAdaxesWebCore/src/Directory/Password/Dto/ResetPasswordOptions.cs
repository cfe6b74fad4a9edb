namespace Daldalio.Adaxes.Web.Core.Directory.Password.Dto
{
    /// <summary>
    /// Contains options for resetting a password.
    /// </summary>
    public class ResetPasswordOptions
    {
        /// <summary>
        /// Determines if a user cannot change a password.
        /// </summary>
        public bool? CannotChangePassword { get; set; }

        /// <summary>
        /// Determines if a user must change a password after reset.
        /// </summary>
        public bool? MustChangePassword { get; set; }

        /// <summary>
        /// Determines if the new password does not expire.
        /// </summary>
        public bool? PasswordNeverExpires { get; set; }
    }
}
