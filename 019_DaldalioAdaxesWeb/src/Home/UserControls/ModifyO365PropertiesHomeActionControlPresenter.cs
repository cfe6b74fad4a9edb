/*
 * Drives a two-step page for editing O365 properties of one directory object: first pick the
 * object, then edit it in a form view. The object path travels in the query string. Selecting an
 * object redirects back to HomeAction.aspx with id and path, and on that request InitView reads
 * the path and switches to the editor. Saving writes the form's modifications to the bound object
 * and returns to Default.aspx unless the write failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class ModifyO365PropertiesHomeActionControlPresenter
        : TargetObjectHomeActionControlPresenter<IModifyO365PropertiesHomeActionControl>
    {
        public ModifyO365PropertiesHomeActionControlPresenter(IModifyO365PropertiesHomeActionControl view)
            : base(view)
        {
        }

        protected override void InitView()
        {
            base.InitView();

            // A path in the query string, typically from the redirect built in
            // TargetObjectsAreSelected, is added to the selected paths before choosing which
            // control to show.
            AdsPath modifyO365PropertiesPath = QueryStringUtils.GetAdsPathParameter(View.Context);
            if (modifyO365PropertiesPath != null)
            {
                SelectedTargetObjectPaths.Add(modifyO365PropertiesPath.ToString());
            }

            var action = (ModifyO365PropertiesHomeAction)View.Action;
            if (SelectedTargetObjectPaths.Count == 0)
            {
                InitSelectTargetObjectControl(action);
            }
            else
            {
                InitTargetO365PropertiesEditor(action);
            }
        }

        protected override void PreRenderView()
        {
            var action = (ModifyO365PropertiesHomeAction)View.Action;
            // Step numbers are set only when the user picks the object; with an auto-selected
            // object StepNumber is left as it is.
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
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            // An empty selection is ignored: nothing is validated and no redirect happens.
            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            // Check features and the target object selection
            TargetObjectHomeAction action;
            try
            {
                action = (TargetObjectHomeAction)View.Action;
                // Validation failures of these two kinds are shown as an error result and stop the
                // flow before any redirect; other exception types are not caught here.
                action.ValidateTargetObjects(selectedObjectPaths, this.View.Context);
            }
            catch (FeatureNotSupportedException ex)
            {
                OperationResult result =
                    OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
                return;
            }
            catch (InvalidTargetObjectException ex)
            {
                OperationResult result =
                    OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
                return;
            }

            var urlParameters = new NameValueCollection();
            urlParameters.Add("id", View.Action.Id.ToString("", CultureInfo.InvariantCulture));
            // Only the first selected path is passed on, so the editor works on a single object
            // even if several were selected.
            urlParameters.Add("path", selectedObjectPaths[0]);
            string url = UrlBuilder.BuildUrl("~/HomeAction.aspx", urlParameters);

            View.Context.Response.Redirect(url);
        }


        private void InitSelectTargetObjectControl(ModifyO365PropertiesHomeAction action)
        {
            View.SelectTargetObjectControl.Visible = true;
            // With no editor fields there is no second step, so the selector button reads Ok and
            // carries the action's confirmation; otherwise it reads Next.
            if (action.IsEditorFormViewEmpty)
            {
                View.SelectTargetObjectControl.SelectObjectButtonText = Strings.Ok;
                if (!string.IsNullOrEmpty(action.Confirmation))
                {
                    View.SelectTargetObjectControl.SelectObjectConfirmation = action.Confirmation;
                }
            }
            else
            {
                View.SelectTargetObjectControl.SelectObjectButtonText = Strings.NextBtnText;
            }
            View.FormView.Visible = false;
        }


        private void InitTargetO365PropertiesEditor(ModifyO365PropertiesHomeAction action)
        {
            View.SelectTargetObjectControl.Visible = false;
            View.FormView.Visible = true;

            IAdmTop admObject;
            try
            {
                // Any exception while binding is reported, and the user is sent back to the action
                // URL without a path, which restarts at object selection.
                admObject = BindToDirectoryObject(SelectedTargetObjectPaths[0]);
            }
            catch (Exception ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
                View.Context.Response.Redirect(
                    UrlBuilder.BuildUrl(
                        "~/HomeAction.aspx",
                        "id",
                        View.Action.Id.ToString("", CultureInfo.InvariantCulture)));
                return;
            }

            View.FormView.TargetObject = new BoundDirectoryObjectInfo(admObject);
            View.ConfigureO365Control(action.O365PropertiesConfigurationElement);
            View.FormView.CancelUrl = "~/Default.aspx";

            View.FormView.Save += FormView_Save;
            if (!string.IsNullOrEmpty(action.Confirmation))
            {
                View.FormView.SaveButton.Confirmation = action.Confirmation;
            }
        }


        private void FormView_Save(object sender, DirectoryObjectFormViewSaveEventArgs e)
        {
            IDictionary<string, PropertyModification> modifications = e.Modifications;

            string errorPropertyName;
            // Every modification collected by the form is written in one call and the result is
            // displayed either way; only a non-error result leads to Default.aspx, so on failure
            // the page is not redirected and the form remains.
            OperationResult operationResult = AdsiHelper.ModifyObject(
                View.FormView.TargetObject.AdmObject,
                modifications.Values,
                out errorPropertyName);

            View.Page.DisplayResult(operationResult);

            if (operationResult.ResultType != OperationResultType.Error)
            {
                View.Context.Response.Redirect("~/Default.aspx");
            }
        }
    }
}
