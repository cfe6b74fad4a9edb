/*
 * Offers a change-password dialog only when the signed-in user is viewing their own object and may
 * change its password. LoadView checks, in order, that a target exists, that the change-password
 * right is granted and adm-CanNotChangePassword is false, that the reset-password operation would
 * not be shown, and that the target is the current user. The first failing check hides the panel.
 * When all pass, the dialog control receives the target's path. On OK with a valid page,
 * AdmObjectPasswordManager changes the password, the result is displayed and the page redirects to
 * the path the change reports.
 */
using System;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class ChangePasswordOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public ChangePasswordOperationPanelPresenter(IAdditionalOperationPanel panel)
            : base(panel)
        { }

        /// <summary>
        /// The dialog comes from the main control, which must be an IDialogLink whose Dialog is an
        /// IChangePasswordDialog; otherwise the casts throw.
        /// </summary>
        protected override void InitView()
        {
            IChangePasswordDialog dialog = GetChangePasswordDialog();
            dialog.OkClick += ChangePasswordDialog_OkClick;
        }

        protected override void LoadView()
        {
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (!View.TargetObject.AllowedOperationsInfo.IsExtendedRightGranted(ExtendedRights.UserChangePassword) ||
                View.TargetObject.GetPropertyValue<bool>("adm-CanNotChangePassword"))
            {
                View.Visible = false;
                return;
            }

            // The panel is hidden whenever IsResetPasswordOperationVisible returns true, so this
            // operation and the reset operation are not both offered.
            if (IsResetPasswordOperationVisible())
            {
                View.Visible = false;
                return;
            }

            // AdsiHelper.AreObjectsEqual compares the target with CurrentUserInfo.AdmObject, so
            // only the user's own object keeps the panel.
            if (!AdsiHelper.AreObjectsEqual(View.TargetObject.AdmObject, CurrentUserInfo.AdmObject))
            {
                View.Visible = false;
                return;
            }

            IChangePasswordDialog dialog = GetChangePasswordDialog();
            dialog.ChangePasswordControl.TargetObjectPath = View.TargetObject.Path.ToString();
        }

        private IChangePasswordDialog GetChangePasswordDialog()
        {
            var dialog = (IDialogLink)View.MainControl;
            return (IChangePasswordDialog)dialog.Dialog;
        }

        /// <summary>
        /// Returns true when the force-change right is granted and no additional operation named
        /// resetPassword is listed as disabled for the object type. The name is compared ordinally
        /// and case-sensitively. Example: if the right is granted and resetPassword has Enabled
        /// false, the result is false. If the right is granted and there is no resetPassword entry,
        /// the result is true.
        /// </summary>
        private bool IsResetPasswordOperationVisible()
        {
            if (!View.TargetObject.AllowedOperationsInfo.IsExtendedRightGranted(ExtendedRights.UserForceChangePassword))
            {
                return false;
            }

            var operationManager = DirectoryObjectOperationManager.GetInstance(View.Context);
            var operations = operationManager.GetAdditionalOperations(View.TargetObject.ObjectType);

            foreach (DirectoryObjectAdditionalOperationInfo operation in operations)
            {
                if (StringComparer.Ordinal.Equals("resetPassword", operation.Name)
                    && !operation.Enabled)
                {
                    return false;
                }
            }

            return true;
        }

        private void ChangePasswordDialog_OkClick(object sender, EventArgs e)
        {
            // When page validation fails, the method returns without using the entered passwords.
            if (!View.Page.IsValid)
            {
                return;
            }

            IChangePasswordDialog dialog = GetChangePasswordDialog();
            // ChangePassword fills newPath, and the redirect follows the path it reports.
            var newPath = String.Empty;

            var passwordManager = new AdmObjectPasswordManager(View.Context);
            OperationResult operationResult = passwordManager.ChangePassword(View.TargetObject.AdmObject,
                dialog.ChangePasswordControl.OldPassword, dialog.ChangePasswordControl.NewPassword, out newPath);

            View.Page.DisplayResult(operationResult);
            RedirectToSamePageWithUpdatedPath(newPath);
        }
    }
}
