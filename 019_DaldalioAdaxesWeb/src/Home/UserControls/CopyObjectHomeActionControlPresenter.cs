/*
 * Copies a directory object. The source object comes from an ADS path in the query string or,
 * failing that, from the picker. Picking a source does not build the editor directly: it redirects
 * to HomeAction.aspx with the action id and the path, so the editor is set up on a fresh request
 * in InitView. Control state is not required, since the source travels in the URL. GetStepNumber
 * counts which of three steps are skipped: choosing the source, choosing the target container, and
 * the custom form.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Represents <see cref="CopyObjectHomeAction"/> presentational logic.
    /// </summary>
    public class CopyObjectHomeActionControlPresenter
        : TargetObjectHomeActionControlPresenter<
            CopyObjectHomeActionControlPresenter._ICopyObjectHomeActionControl>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyObjectHomeActionControlPresenter"/> class.
        /// </summary>
        /// <param name="view">The view instance.</param>
        public CopyObjectHomeActionControlPresenter(
            _ICopyObjectHomeActionControl view)
            : base(view)
        {
        }

        #region Overrides
        /// <summary>
        /// Returns false where the base presenter returns true, so the chosen source is carried by
        /// the query string read in InitView rather than by control state.
        /// </summary>
        protected override bool RequiredControlState
        {
            get
            {
                return false;
            }
        }

        protected override void InitView()
        {
            base.InitView();

            // This reads an ADS path from the request, which is how the redirect built in
            // TargetObjectsAreSelected hands the picked source to the next request.
            AdsPath sourceObjectPath = QueryStringUtils.GetAdsPathParameter(View.Context);
            if (sourceObjectPath != null)
            {
                SelectedTargetObjectPaths.Add(sourceObjectPath.ToString());
            }

            var action = (CopyObjectHomeAction)View.Action;

            // The page shows either the source picker or the copy editor, never both. Which one is
            // decided once, in InitView.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                InitSelectTargetObjectControl(action);
            }
            else
            {
                InitTargetObjectEditor(action);
            }
        }

        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            // An empty selection is ignored; there is nothing to redirect with.
            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            NameValueCollection parameters = new NameValueCollection();
            // The id is formatted with an empty format string and the invariant culture, so the
            // URL text does not depend on the request culture.
            parameters.Add(
                "id",
                View.Action.Id.ToString(string.Empty, CultureInfo.InvariantCulture));
            parameters.Add("path", selectedObjectPaths[0]);

            string url = UrlBuilder.BuildUrl("~/HomeAction.aspx", parameters);
            // This redirect takes the place of the base storing step, because this override does
            // not call base.TargetObjectsAreSelected.
            View.Context.Response.Redirect(url);
        }

        protected override void PreRenderView()
        {
            StepNumber = GetStepNumber();
            base.PreRenderView();
        }
        #endregion

        /// <summary>
        /// Example: the target is auto-selected, the container is not predefined, and the form is
        /// not empty. One step is skipped, so there are 2 in total. With a held source, stepNumber
        /// becomes 2 and then 1; in the container state it returns 1, and otherwise it becomes 2
        /// again.
        /// </summary>
        private int? GetStepNumber()
        {
            var action = (CopyObjectHomeAction)View.Action;
            int stepsCount = 0;

            if (action.TargetObjectSelectionInfo.IsObjectAutoSelected)
            {
                stepsCount++;
            }

            if (action.TargetContainerSelectionInfo.IsContainerPredefined)
            {
                stepsCount++;
            }

            if (action.IsCustomFormViewEmpty)
            {
                stepsCount++;
            }

            // There are three possible steps. When at most one is left there is nothing to number,
            // so null is returned.
            int totalStepsCount = 3 - stepsCount;
            if (totalStepsCount <= 1)
            {
                return null;
            }

            int stepNumber = 1;
            if (SelectedTargetObjectPaths.Count == 0)
            {
                return stepNumber;
            }

            ++stepNumber;
            if (action.TargetObjectSelectionInfo.IsObjectAutoSelected)
            {
                --stepNumber;
            }

            if (View.CopyObjectControl.CurrentState == CopyObjectControlState.SelectTargetContainerState)
            {
                return stepNumber;
            }

            ++stepNumber;
            if (action.TargetContainerSelectionInfo.IsContainerPredefined)
            {
                --stepNumber;
            }

            return stepNumber;
        }

        private void InitSelectTargetObjectControl(CopyObjectHomeAction action)
        {
            View.SelectTargetObjectControl.Visible = true;

            // If the copy control will not be shown, picking the source is the last click, so the
            // button reads OK and carries the confirmation.
            if (!action.WillCopyControlBeDisplayed)
            {
                View.SelectTargetObjectControl.SelectObjectButtonText =
                    Strings.Ok;
                if (!String.IsNullOrEmpty(action.Confirmation))
                {
                    View.SelectTargetObjectControl.SelectObjectConfirmation =
                        action.Confirmation;
                }
            }

            View.CopyObjectControlPanel.Visible = false;
        }

        private void InitTargetObjectEditor(CopyObjectHomeAction action)
        {
            View.SelectTargetObjectControl.Visible = false;
            View.CopyObjectControlPanel.Visible = true;

            // The copy control's events are only subscribed when the editor is in use.
            View.CopyObjectControl.Cancelled += CopyObjectControl_Cancelled;
            View.CopyObjectControl.OperationPerformed += CopyObjectControl_OperationPerformed;

            IAdmTop sourceObj;

            // If binding fails, the error is shown and the user is sent back to the action with
            // only its id. Dropping the path means the picker appears again.
            try
            {
                sourceObj = BindToDirectoryObject(SelectedTargetObjectPaths[0]);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                OperationResult result =
                    OperationResult.CreateErrorOperationResult(ex, null);

                View.Page.DisplayResult(result);

                string homePageUrl = UrlBuilder.BuildUrl(
                        "~/HomeAction.aspx",
                        "id",
                        View.Action.Id.ToString(String.Empty, CultureInfo.InvariantCulture));
                View.Context.Response.Redirect(homePageUrl);

                // The return stops the rest of the method from running without a bound source
                // object.
                return;
            }

            View.CopyObjectControl.SourceObjectInfo =
                new Web.Common.BoundDirectoryObjectInfo(sourceObj);
            View.CopyObjectControl.TargetContainerSelectionInfo =
                action.TargetContainerSelectionInfo;
            View.CopyObjectControl.CustomFormViewElement =
                action.CustomFormViewElement;

            // Each default value is copied from the action into the copy control's own collection.
            foreach (KeyValuePair<string, object> defaultValue in action.DefaultValues)
            {
                View.CopyObjectControl.DefaultValues.Add(defaultValue);
            }

            // The confirmation goes here only when the copy control is displayed; otherwise
            // InitSelectTargetObjectControl has already put it on the picker.
            if ((!String.IsNullOrEmpty(action.Confirmation)) &&
                action.WillCopyControlBeDisplayed)
            {
                View.CopyObjectControl.Confirmation = action.Confirmation;
            }
        }

        private void CopyObjectControl_OperationPerformed(
            object sender, DirectoryObjectOperationPerformedEventArgs e)
        {
            // The redirect home happens only for a result that is not an error and when the
            // ReturnToHomePageAfterCopyObjectAction setting is on; otherwise the control stays on
            // the page.
            if ((e.OperationResult.ResultType != OperationResultType.Error) &&
                (WebInterfaceSection.ReadOnlyInstance.HomeComponent.ActionPanel.
                    ReturnToHomePageAfterCopyObjectAction))
            {
                View.Context.Response.Redirect("~/Default.aspx");
            }
        }

        private void CopyObjectControl_Cancelled(
            object sender, EventArgs eventArgs)
        {
            Cancel();
        }

        /// <summary>
        /// Represents a view interface for the <see cref="CopyObjectHomeActionControlPresenter"/>.
        /// </summary>
        public interface _ICopyObjectHomeActionControl
            : ITargetObjectHomeActionControl
        {
            /// <summary>
            /// Gets the copy object control panel.
            /// </summary>
            IPanel CopyObjectControlPanel { get; }

            /// <summary>
            /// Gets the copy object control.
            /// </summary>
            ICopyObjectControl CopyObjectControl { get; }
        }
    }
}
