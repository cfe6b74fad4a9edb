/*
 * Lets a user pick a directory object and edit it through a custom editor control whose path comes
 * from the action's configuration. Choosing an object redirects to HomeAction.aspx with id and
 * path. On that request InitView finds the path, loads the editor into FormViewPanel, binds it to
 * the object and seeds it with the action's preset values. The editor's OperationPerformed event
 * decides where the user goes next.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    public class ModifyObjectHomeActionControlPresenter
        : TargetObjectHomeActionControlPresenter<IModifyObjectHomeActionControl>
    {
        private IDirectoryObjectEditor objectEditor;


        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyObjectHomeActionControlPresenter"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IModifyObjectHomeActionControl"/> instance controled by the presenter.</param>
        public ModifyObjectHomeActionControlPresenter(IModifyObjectHomeActionControl view)
            : base(view)
        {
        }
        
        /// <summary>
        /// Gets a value indicating whether synchronization of presenter's control state by the view is
        /// required.
        /// </summary>
        protected override bool RequiredControlState
        {
            // This presenter round-trips no control state of its own; the editor's target path is
            // re-read from the query string in InitView instead.
            get { return false; }
        }


        protected override void InitView()
        {
            base.InitView();

            AdsPath modifyObjectPath = QueryStringUtils.GetAdsPathParameter(View.Context);
            if (modifyObjectPath != null)
            {
                SelectedTargetObjectPaths.Add(modifyObjectPath.ToString());
            }

            var action = (ModifyObjectHomeAction)View.Action;
            if (SelectedTargetObjectPaths.Count == 0)
            {
                InitSelectTargetObjectControl(action);
            }
            else
            {
                InitTargetObjectEditor(action);
            }
        }

        protected override void PreRenderView()
        {
            var action = (ModifyObjectHomeAction)View.Action;            
           // Steps are numbered only when the user both picks the object and then sees editor
           // fields; an auto-selected object or an empty editor leaves StepNumber untouched.
           if (!action.TargetObjectSelectionInfo.IsObjectAutoSelected && !action.IsEditorFormViewEmpty)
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

            // An empty list is ignored, and only the first of several selected paths is carried
            // into the redirect URL.
            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            var urlParameters = new NameValueCollection();
            urlParameters.Add("id", View.Action.Id.ToString("", CultureInfo.InvariantCulture));
            urlParameters.Add("path", selectedObjectPaths[0]);
            string url = UrlBuilder.BuildUrl("~/HomeAction.aspx", urlParameters);

            View.Context.Response.Redirect(url);
        }


        private void InitSelectTargetObjectControl(ModifyObjectHomeAction action)
        {
            View.SelectTargetObjectControl.Visible = true;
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
            View.FormViewPanel.Visible = false;
        }


        private void InitTargetObjectEditor(ModifyObjectHomeAction action)
        {
            View.SelectTargetObjectControl.Visible = false;
            View.FormViewPanel.Visible = true;

            // load custom editor control
            objectEditor = (IDirectoryObjectEditor)View.Page.LoadControl(action.EditorConfigurationElement.ControlPath);
            // The loaded control gets a fixed ID so it is the same on every request, which ASP.NET
            // needs to route posted data and events to a dynamically added control.
            objectEditor.ID = "ECtrl";
            View.FormViewPanel.AddControl(objectEditor);

            IAdmTop admObject;
            try
            {
                // Only COM errors from binding are caught; they are reported, and the user returns
                // to the action URL without a path, that is, back to object selection.
                admObject = BindToDirectoryObject(SelectedTargetObjectPaths[0]);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                OperationResult result =
                    OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
                View.Context.Response.Redirect(
                    UrlBuilder.BuildUrl("~/HomeAction.aspx", "id", View.Action.Id.ToString("", CultureInfo.InvariantCulture)));
                return;
            }

            objectEditor.TargetObject = new BoundDirectoryObjectInfo(admObject);
            objectEditor.SetDisplayMode(DirectoryObjectFormViewControlDisplayMode.FormViewOnly);
            objectEditor.Configure(action.EditorConfigurationElement, null);
            
            // apply the initial modifications
            var requiredProperties = new HashSet<string>();
            // The editor names the properties it needs, and these are fetched from the object in
            // one batch before the initial modifications are applied.
            objectEditor.AddRequiredProperties(requiredProperties);
            objectEditor.TargetObject.FetchProperties(requiredProperties);
            // Preset values from the action are added only for properties the editor has not
            // already seeded, so the editor's own initial modification wins on a key clash; for
            // example, if both set department, the editor's value stays.
            foreach (var modification in action.Values)
            {
                if (!objectEditor.InitialModifications.ContainsKey(modification.Key))
                {
                    objectEditor.InitialModifications.Add(modification.Key, modification.Value);
                }
            }

            objectEditor.CancelUrl = "~/Default.aspx";
            objectEditor.OperationPerformed += ObjectEditor_OperationPerformed;
            // In the empty-editor case the confirmation belongs to the selector's Ok button (see
            // InitSelectTargetObjectControl), so the editor gets it only when it has fields.
            if (!string.IsNullOrEmpty(action.Confirmation) && !action.IsEditorFormViewEmpty)
            {
                objectEditor.Confirmation = action.Confirmation;
            }
        }


        /// <summary>
        /// Handles OperationPerformed event of the editor control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="DirectoryObjectOperationPerformedEventArgs"/>
        /// instance containing the event data.</param>
        private void ObjectEditor_OperationPerformed(
            object sender,
            DirectoryObjectOperationPerformedEventArgs e)
        {
            var action = (ModifyObjectHomeAction)View.Action;
            // A failed operation with an empty editor leaves nothing for the user to correct, so
            // they are sent home for an auto-selected object or back to object selection
            // otherwise; a failure with visible fields causes no redirect and keeps the editor
            // shown.
            if (e.OperationResult.ResultType == OperationResultType.Error && action.IsEditorFormViewEmpty)
            {
                string redirectUrl;
                if (action.TargetObjectSelectionInfo.IsObjectAutoSelected)
                {
                    redirectUrl = "~/Default.aspx";
                }
                else
                {
                    redirectUrl = UrlBuilder.BuildUrl("~/HomeAction.aspx",
                        "id", 
                        action.Id.ToString("", CultureInfo.InvariantCulture));
                }
                View.Context.Response.Redirect(redirectUrl);                
            }

            // Any result type other than Error ends at Default.aspx.
            if (e.OperationResult.ResultType != OperationResultType.Error)
            {
                View.Context.Response.Redirect("~/Default.aspx");
            }
        }
    }
}
