/*
 * Lets the user reset the target object's password through a dialog opened from the panel's dialog
 * link. AddRequiredProperties adds whatever properties the dialog's reset control needs. LoadView
 * shows the panel only when the force-change-password right is granted, and then sets the control
 * up for a single object and applies the configured parameters. The dialog's OK handler builds the
 * reset options, calls AdmObjectPasswordManager, shows the result and reloads the page with the
 * path that manager returns.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class ResetPasswordOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public ResetPasswordOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        {
        }

        #region AdditionalOperationPanelPresenter overrides

        /// <summary>
        /// Adds the required properties to the set of required properties.
        /// </summary>
        /// <param name="requiredProperties">The set of required properties.</param>
        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            // The base properties are added first, and UnionWith then merges the control's list
            // without creating duplicates.
            base.AddRequiredProperties(requiredProperties);
            
            IResetPasswordDialog dialog = GetResetPasswordDialog();
            requiredProperties.UnionWith(dialog.ResetPasswordControl.RequiredProperties);
        }

        #endregion AdditionalOperationPanelPresenter overrides

        #region OperationPanelPresenter overrides

        protected override void InitView()
        {
            IResetPasswordDialog dialog = GetResetPasswordDialog();
            // The OK handler is attached in InitView, while the dialog's data is set in LoadView.
            dialog.OkClick += Dialog_OkClick;
        }

        protected override void LoadView()
        {
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            if (!View.TargetObject.AllowedOperationsInfo.IsExtendedRightGranted(ExtendedRights.UserForceChangePassword))
            {
                View.Visible = false;
                return;
            }

            IResetPasswordDialog dialog = GetResetPasswordDialog();
            dialog.ResetPasswordControl.Mode = ResetPasswordControlMode.SingleObject;
            dialog.ResetPasswordControl.TargetObject = View.TargetObject;
            // Parameters are applied only when the panel's configuration is a
            // ResetPasswordOperationParametersElement; with any other element, the control keeps
            // its own defaults.
            ResetPasswordOperationParametersElement operationParameters = View.ConfigurationParameters as ResetPasswordOperationParametersElement;
            if (operationParameters != null)
            {
                dialog.ResetPasswordControl.ConfigurationParameters = operationParameters.Parameters;
            }
        }

        #endregion OperationPanelPresenter overrides

        #region Event handlers

        private IResetPasswordDialog GetResetPasswordDialog()
        {
            // The casts expect MainControl to be an IDialogLink whose Dialog implements
            // IResetPasswordDialog.
            IDialogLink link = (IDialogLink)View.MainControl;
            return (IResetPasswordDialog)link.Dialog;
        }

        private void Dialog_OkClick(object sender, EventArgs e)
        {
            // When page validation fails, nothing is reset and no redirect happens, so the
            // validation errors stay on screen.
            if (!View.Page.IsValid)
            {
                return;
            }

            IResetPasswordDialog resetPasswordDialog = GetResetPasswordDialog();
            ResetPasswordOptions options = resetPasswordDialog.ResetPasswordControl.BuildResetPasswordOptions();

            string newObjectPath;
            AdmObjectPasswordManager passwordManager = new AdmObjectPasswordManager(View.Context);
            // The new password comes from the reset control. The manager also returns
            // newObjectPath, which is used below for the redirect.
            OperationResult funcResult = passwordManager.ResetPassword(View.TargetObject.AdmObject, resetPasswordDialog.ResetPasswordControl.Password, options, false, out newObjectPath);

            View.Page.DisplayResult(funcResult);
            RedirectToSamePageWithUpdatedPath(newObjectPath);
        }

        #endregion Event handlers
    }
}
