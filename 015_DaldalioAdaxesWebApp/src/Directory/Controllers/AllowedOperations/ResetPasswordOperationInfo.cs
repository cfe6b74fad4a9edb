/*
 * Carries the resetPassword operation with three read-only flags for options that may accompany a
 * reset. In the controller these follow rights on adm-CanNotChangePassword, userAccountControl and
 * lockoutTime. That controller creates this entry only when the reset restrictor allows it and the
 * UserForceChangePassword extended right is granted.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class ResetPasswordOperationInfo : DirectoryObjectOperationInfo
    {
        private readonly bool cannotChangePasswordAllowed;
        private readonly bool passwordNeverExpiresAllowed;
        private readonly bool unlockAccountAllowed;

        public ResetPasswordOperationInfo(bool cannotChangePasswordAllowed, bool passwordNeverExpiresAllowed, bool unlockAccountAllowed)
            : base(ResetPassword)
        {
            this.cannotChangePasswordAllowed = cannotChangePasswordAllowed;
            this.passwordNeverExpiresAllowed = passwordNeverExpiresAllowed;
            this.unlockAccountAllowed = unlockAccountAllowed;
        }

        public bool CannotChangePasswordAllowed
        {
            get { return cannotChangePasswordAllowed; }
        }

        public bool PasswordNeverExpiresAllowed
        {
            get { return passwordNeverExpiresAllowed; }
        }

        public bool UnlockAccountAllowed
        {
            get { return unlockAccountAllowed; }
        }
    }
}
