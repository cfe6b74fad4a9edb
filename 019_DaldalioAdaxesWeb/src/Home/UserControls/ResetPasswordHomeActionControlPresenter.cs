/*
 * Runs a two-step password reset from the home page: the user picks one or more target objects,
 * then enters the new password settings and applies them. InitView sets the optional confirmation
 * and subscribes the OK and Cancel handlers. LoadView and TargetObjectsAreSelected both swap the
 * object selector for the reset panel once a selection exists, then call InitResetPasswordControl.
 * That method puts the reset control in single-object mode for exactly one path, binding the
 * object and fetching its properties, or in multiple-object mode otherwise. On OK, each selected
 * path is bound and reset in turn, COM failures become per-object error results, and the user is
 * sent to the default page if any result is not an error.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class ResetPasswordHomeActionControlPresenter : TargetObjectHomeActionControlPresenter<IResetPasswordHomeActionControl>
    {
        public ResetPasswordHomeActionControlPresenter(IResetPasswordHomeActionControl view)
            : base(view)
        {
        }

        protected override void InitView()
        {
            base.InitView();

            // The cast requires View.Action to be a ResetPasswordHomeAction; any other action type
            // throws InvalidCastException here, and the same holds for the casts further down.
            ResetPasswordHomeAction action = (ResetPasswordHomeAction)View.Action;

            // The button's confirmation is replaced only when the action supplies a non-empty
            // text; otherwise the button keeps whatever it already has.
            if (!string.IsNullOrEmpty(action.Confirmation))
            {
                View.ResetPasswordOkButton.Confirmation = action.Confirmation;
            }

            View.ResetPasswordOkButton.Click += ResetPasswordOkButton_Click;
            View.ResetPasswordCancelButton.Click += ResetPasswordCancelButton_Click;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // With nothing selected yet, only the selector is shown and the reset control is left
            // uninitialized.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                View.SelectTargetObjectControl.Visible = true;
                View.ResetPasswordControlPanel.Visible = false;

                return;
            }

            View.SelectTargetObjectControl.Visible = false;
            View.ResetPasswordControlPanel.Visible = true;

            // This runs on every load while a selection exists, so the control's configuration and
            // mode are set again on each request.
            InitResetPasswordControl();
        }

        protected override void PreRenderView()
        {
            ResetPasswordHomeAction action = (ResetPasswordHomeAction)View.Action;

            // When the target is auto-selected, the step number is left to the base class;
            // otherwise it is step 1 while choosing and step 2 once objects are chosen.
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

        protected override void TargetObjectsAreSelected(System.Collections.Generic.IList<string> selectedObjectPaths)
        {
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            // The base class runs first, because InitResetPasswordControl below reads
            // SelectedTargetObjectPaths rather than the argument.
            base.TargetObjectsAreSelected(selectedObjectPaths);

            // An empty selection leaves the current panel visibility unchanged.
            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            View.SelectTargetObjectControl.Visible = false;
            View.ResetPasswordControlPanel.Visible = true;

            InitResetPasswordControl();
        }

        private void InitResetPasswordControl()
        {
            View.ResetPasswordControl.ConfigurationParameters = GetConfigurationParameters();

            // Only a count of exactly one gives single-object mode. For example, with three
            // selected users the control switches to multiple-object mode with fixed defaults:
            // must change at next logon on, cannot change and never expires off.
            if (SelectedTargetObjectPaths.Count == 1)
            {
                View.ResetPasswordControl.Mode = ResetPasswordControlMode.SingleObject;
                View.ResetPasswordControl.TargetObject = BindToSingleTargetObject(SelectedTargetObjectPaths[0]);
            }
            else
            {
                View.ResetPasswordControl.Mode = ResetPasswordControlMode.MultipleObjects;
                View.ResetPasswordControl.PasswordMustBeChangedDefaultValue = true;
                View.ResetPasswordControl.PasswordCantBeChangedDefaultValue = false;
                View.ResetPasswordControl.PasswordNeverExpiresDefaultValue = false;
            }
        }

        /// <summary>
        /// Binds the path, wraps it, and fetches only the properties the reset control reports as
        /// required, so the control can show that object's current settings.
        /// </summary>
        private BoundDirectoryObjectInfo BindToSingleTargetObject(string objectPath)
        {
            IAdmTop admTop = BindToDirectoryObject(objectPath);
            var result = new BoundDirectoryObjectInfo(admTop);

            result.FetchProperties(View.ResetPasswordControl.RequiredProperties);

            return result;
        }

        /// <summary>
        /// Resolves parameters in this order: the action's custom parameters; else the parameters
        /// of the "resetPassword" additional operation for "user", when they are of the
        /// reset-password element type; else null.
        /// </summary>
        private ResetPasswordParametersElement GetConfigurationParameters()
        {
            ResetPasswordHomeAction action = (ResetPasswordHomeAction)View.Action;

            if (action.CustomConfigurationParameters != null)
            {
                return action.CustomConfigurationParameters;
            }

            var operationManager = DirectoryObjectOperationManager.GetInstance(View.Context);

            DirectoryObjectAdditionalOperationInfo operationInfo =
                operationManager.GetAdditionalOperation("resetPassword", "user");

            if (operationInfo != null)
            {
                var parametersElement = operationInfo.ConfigurationParameters
                                            as ResetPasswordOperationParametersElement;

                if (parametersElement != null)
                {
                    return parametersElement.Parameters;
                }
            }

            return null;
        }

        /// <summary>
        /// In single-object mode the typed password is sent with userMustChangePassword false. In
        /// multiple-object mode, choosing template generation sends the template text with the flag
        /// true; a typed password sends it with the flag false.
        /// </summary>
        private OperationResult ResetPassword(IAdmTop admTop)
        {
            bool userMustChangePassword;
            string passwordOrTemplate;

            if (View.ResetPasswordControl.Mode == ResetPasswordControlMode.SingleObject)
            {
                userMustChangePassword = false;
                passwordOrTemplate = View.ResetPasswordControl.Password;
            }
            else
            {
                userMustChangePassword =
                    (View.ResetPasswordControl.PasswordInputType == ResetPasswordInputType.GenerateUsingTemplate);

                if (userMustChangePassword)
                {
                    passwordOrTemplate = View.ResetPasswordControl.PasswordTemplate;
                }
                else
                {
                    passwordOrTemplate = View.ResetPasswordControl.Password;
                }
            }

            ResetPasswordOptions options = View.ResetPasswordControl.BuildResetPasswordOptions();

            string generatedPassword;

            var passwordManager = new AdmObjectPasswordManager(View.Context);

            // The generated password returned through the out parameter is not used by this
            // presenter.
            OperationResult operationResult = passwordManager.ResetPassword(admTop, passwordOrTemplate, options,
                                                                            userMustChangePassword,
                                                                            out generatedPassword);

            return operationResult;
        }

        private void ResetPasswordOkButton_Click(object sender, EventArgs args)
        {
            // With no selection, the click does nothing and shows no results.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                return;
            }

            OperationResult operationResult;
            var operationResults = new System.Collections.Generic.List<OperationResult>();

            foreach (string objectPath in SelectedTargetObjectPaths)
            {
                // Declared outside the try so the catch can name the object; if the AdsPath
                // constructor itself throws, adsPath stays null and the raw path string is used
                // instead.
                AdsPath adsPath = null;

                try
                {
                    adsPath = new AdsPath(objectPath);

                    IAdmTop admTop = BindToDirectoryObject(adsPath);

                    operationResult = ResetPassword(admTop);

                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    string objectFullName = adsPath != null
                        ? AdsiHelper.GetObjectFullName(adsPath)
                        : objectPath;

                    operationResult = OperationResult.CreateErrorOperationResult(objectFullName, ex, null);
                }

                operationResults.Add(operationResult);
            }

            // Results for every object are displayed before the redirect decision.
            DisplayResults(operationResults);

            // Redirects when at least one object did not fail. If every result is an error, the
            // page stays put with the errors shown.
            bool hasNonErrors = operationResults.Exists(
                result => result.ResultType != OperationResultType.Error);

            if (hasNonErrors)
            {
                View.Context.Response.Redirect("~/Default.aspx");
            }
        }

        private void ResetPasswordCancelButton_Click(object sender, EventArgs e)
        {
            // Cancel comes from the base presenter.
            Cancel();
        }
    }
}
