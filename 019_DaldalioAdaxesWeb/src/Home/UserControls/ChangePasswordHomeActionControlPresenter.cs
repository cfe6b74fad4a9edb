/*
 * Runs a two-step password change: the target object is chosen through the base picker, then old
 * and new passwords are entered in a panel. Only the first selected path is ever used. Clicking OK
 * binds that object, calls AdmObjectPasswordManager.ChangePassword, shows the result, and
 * redirects home unless the result is an error, which leaves the panel open so the user can try
 * again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Represents <see cref="ChangePasswordHomeAction"/> presentational logic.
    /// </summary>
    public class ChangePasswordHomeActionControlPresenter
        : TargetObjectHomeActionControlPresenter<IChangePasswordHomeActionControl>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordHomeActionControlPresenter"/> class.
        /// </summary>
        /// <param name="view">The view instance.</param>
        public ChangePasswordHomeActionControlPresenter(
            IChangePasswordHomeActionControl view)
            : base(view)
        {
        }

        #region Overrides
        protected override void InitView()
        {
            base.InitView();

            var action = (ChangePasswordHomeAction)View.Action;

            // The confirmation is attached to the OK button because submitting the passwords is
            // the last user step.
            if (!String.IsNullOrEmpty(action.Confirmation))
            {
                View.ChangePasswordOkButton.Confirmation = action.Confirmation;
            }

            View.ChangePasswordOkButton.Click +=
                ChangePasswordOkButton_Click;
            View.ChangePasswordCancelButton.Click +=
                ChangePasswordCancelButton_Click;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // Base LoadView may already have auto-selected the target, and in that case the
            // password panel is shown straight away.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                View.SelectTargetObjectControl.Visible = true;
                View.ChangePasswordControlPanel.Visible = false;
            }
            else
            {
                View.SelectTargetObjectControl.Visible = false;
                View.ChangePasswordControlPanel.Visible = true;
                // Only index 0 is used; any further selected paths are ignored by this action.
                View.ChangePasswordControl.TargetObjectPath =
                    SelectedTargetObjectPaths[0];
            }
        }

        protected override void PreRenderView()
        {
            var action = (ChangePasswordHomeAction)View.Action;
            // For example, a user who picks the target sees step 1 in the picker and step 2 in the
            // password panel; with an auto-selected target, no step number is set.
            if (!action.TargetObjectSelectionInfo.IsObjectAutoSelected)
            {
                if (SelectedTargetObjectPaths.Count == 0)
                {
                    StepNumber = 1;
                }
                else
                {
                    StepNumber = 2;
                }
            }

            base.PreRenderView();
        }

        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            // A null list is rejected before the base class copies it into the stored paths.
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            base.TargetObjectsAreSelected(selectedObjectPaths);

            // An empty selection still clears the stored paths in the base class but leaves the
            // visible panels unchanged.
            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            View.SelectTargetObjectControl.Visible = false;
            View.ChangePasswordControlPanel.Visible = true;
            View.ChangePasswordControl.TargetObjectPath =
                selectedObjectPaths[0];
        }
        #endregion

        private void ChangePasswordOkButton_Click(
            object sender, EventArgs args)
        {
            // This guard returns without a result when no target is held, so nothing is displayed.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                return;
            }

            string targetObjectPath = SelectedTargetObjectPaths[0];

            OperationResult result;
            // adsPath is declared outside the try block so the catch can tell whether parsing
            // succeeded; if the AdsPath constructor throws, the error is labelled with the raw
            // path string instead.
            AdsPath adsPath = null;

            try
            {
                adsPath = new AdsPath(targetObjectPath);
                IAdmTop obj = BindToDirectoryObject(adsPath);

                // The errorPassword output is received but not used by this method.
                string errorPassword;

                AdmObjectPasswordManager manager =
                    new AdmObjectPasswordManager(View.Context);
                result = manager.ChangePassword(
                    obj,
                    View.ChangePasswordControl.OldPassword,
                    View.ChangePasswordControl.NewPassword,
                    out errorPassword);
            }
            catch (COMException ex)
            {
                string objectName = (adsPath != null ?
                    AdsiHelper.GetObjectFullName(adsPath) : targetObjectPath);

                result = OperationResult.CreateErrorOperationResult(
                    objectName, ex, null);
            }

            View.Page.DisplayResult(result);

            // Any result type other than Error redirects home, so warnings also leave the page
            // after being displayed.
            if (result.ResultType != OperationResultType.Error)
            {
                View.Context.Response.Redirect("~/Default.aspx");
            }
        }

        private void ChangePasswordCancelButton_Click(
            object sender, EventArgs e)
        {
            Cancel();
        }
    }
}
