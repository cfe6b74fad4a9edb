using System;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Adsi.ChangePassword
{
    /// <summary>
    /// An intermediate interface for ChangePassword operations.
    /// Allows to check if user can change a password, and confirm the password.
    /// </summary>
    public interface IChangePassword
    {
        /// <summary>
        /// Verifies whether the user can change his/her password or not
        /// </summary>
        /// <returns>Object of the CanChangePasswordResult</returns>
        CanChangePasswordResult CanChange();

        /// <summary>
        /// Confirms the password entered by the user
        /// </summary>
        /// <param name="password">Entered by the user</param>
        /// <returns>Object of the ConfirmPasswordResult</returns>
        ConfirmPasswordResult ConfirmPassword(string password);

        /// <summary>
        /// Changes the password of the user.
        /// </summary>
        /// <param name="oldPassword">Old password</param>
        /// <param name="newPassword">New password</param>
        void ChangePassword(string oldPassword, string newPassword);
    }
}
