/*
 * Carries three optional password flags for a reset, each set through the constructor and
 * changeable later through its property.
 */
namespace Daldalio.Adaxes.Web.App.Directory
{
    // Options for password reset
    public class ResetPasswordOptions
    {
        /// <summary>
        /// Each flag is nullable and stored exactly as passed, so a caller may give null for any of
        /// them. The class itself attaches no meaning to null.
        /// </summary>
        public ResetPasswordOptions(bool? cannotChangePassword, bool? mustChangePassword, bool? passwordNeverExpires)
        {
            this.cannotChangePassword = cannotChangePassword;
            this.mustChangePassword = mustChangePassword;
            this.passwordNeverExpires = passwordNeverExpires;
        }

        // Cannot change passwords option
        private bool? cannotChangePassword;
        public bool? CannotChangePassword
        {
            get => cannotChangePassword;
            set => cannotChangePassword = value;
        }

        // Must change password option
        private bool? mustChangePassword;
        public bool? MustChangePassword
        {
            get => mustChangePassword;
            set => mustChangePassword = value;
        }

        // Password never expires option
        private bool? passwordNeverExpires;
        public bool? PasswordNeverExpires
        {
            get => passwordNeverExpires;
            set => passwordNeverExpires = value;
        }
    }
}
