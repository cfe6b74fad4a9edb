/*
 * Runs a two-step home action: the user first picks target objects, then picks one or more groups,
 * and the action's Execute is called for each target with each group. InitView sets up the group
 * picker from the action's group selection settings and subscribes to its events. LoadView and
 * TargetObjectsAreSelected switch which picker is visible, based on whether the base class already
 * holds target paths in SelectedTargetObjectPaths. When the action forces a group, the group step
 * is skipped and ExecuteAction runs right after the targets are chosen. ExecuteAction gathers all
 * results, displays them and redirects to the home page.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Represents <see cref="ChangeGroupMemberHomeAction"/> presentational logic.
    /// </summary>
    public class ChangeGroupMemberHomeActionControlPresenter
        : TargetObjectHomeActionControlPresenter<IChangeGroupMemberHomeActionControl>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeGroupMemberHomeActionControlPresenter"/> class.
        /// </summary>
        /// <param name="view">The view instance.</param>
        public ChangeGroupMemberHomeActionControlPresenter(
            IChangeGroupMemberHomeActionControl view)
            : base(view)
        {
        }

        #region Overrides
        protected override void InitView()
        {
            base.InitView();

            // The cast assumes the hosted action is a ChangeGroupMemberHomeAction; any other
            // action type throws InvalidCastException here.
            var action = (ChangeGroupMemberHomeAction)View.Action;

            View.SelectGroupControl.Title = action.SelectGroupControlTitle;
            View.SelectGroupControl.AllowMultipleSelection =
                action.GroupSelectionInfo.AllowMultipleSelection;
            View.SelectGroupControl.AutoStartSearch =
                action.GroupSelectionInfo.AutoStartSearch;

            // With a base container, group search is limited to that single root; without one, the
            // picker may search every domain.
            if (action.GroupSelectionInfo.BaseContainerPath != null)
            {
                View.SelectGroupControl.AllowedSearchRootNodePaths =
                    new string[] { action.GroupSelectionInfo.BaseContainerPath.ToString() };
            }
            else
            {
                View.SelectGroupControl.AllowSearchInAllDomains = true;
            }

            // The confirmation goes on whichever picker makes the final choice. Normally that is
            // the group picker. With a forced group it is the target picker. If the target is also
            // auto-selected, no picker gets it.
            if (!String.IsNullOrEmpty(action.Confirmation))
            {
                if (action.GroupSelectionInfo.ForcedSelectedGroupPath == null)
                {
                    View.SelectGroupControl.SelectObjectConfirmation = action.Confirmation;
                }
                else if (!action.TargetObjectSelectionInfo.IsObjectAutoSelected)
                {
                    View.SelectTargetObjectControl.SelectObjectConfirmation = action.Confirmation;
                }
            }

            // All three group picker events are wired here, so each later step is driven by these
            // handlers rather than by LoadView.
            View.SelectGroupControl.SearchFilterBuild +=
                SelectGroupControl_SearchFilterBuild;
            View.SelectGroupControl.ObjectsSelected +=
                SelectGroupControl_ObjectsSelected;
            View.SelectGroupControl.Cancelled +=
                SelectGroupControl_Cancelled;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // Base LoadView runs first and may already have auto-selected a target, so an
            // auto-selected target goes straight to the group picker.
            if (SelectedTargetObjectPaths.Count == 0)
            {
                View.SelectTargetObjectControl.Visible = true;
                View.SelectGroupControl.Visible = false;
            }
            else
            {
                View.SelectTargetObjectControl.Visible = false;
                View.SelectGroupControl.Visible = true;
            }
        }

        protected override void PreRenderView()
        {
            var action = (ChangeGroupMemberHomeAction)View.Action;
            // Step numbers are only set when both choices are interactive; otherwise StepNumber
            // keeps whatever value it had before base.PreRenderView runs.
            if ((!action.TargetObjectSelectionInfo.IsObjectAutoSelected)
                && (action.GroupSelectionInfo.ForcedSelectedGroupPath == null))
            {
                if (View.SelectTargetObjectControl.Visible)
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
            // The base call stores the paths first, because ExecuteAction and the group filter
            // read them back from SelectedTargetObjectPaths.
            base.TargetObjectsAreSelected(selectedObjectPaths);

            var action = (ChangeGroupMemberHomeAction)View.Action;
            if (action.GroupSelectionInfo.ForcedSelectedGroupPath != null)
            {
                // The forced group becomes a one-element list, so ExecuteAction handles it the
                // same way as a user-picked group.
                ExecuteAction(new string [] {action.GroupSelectionInfo.ForcedSelectedGroupPath.ToString()});
            }
            else
            {
                View.SelectTargetObjectControl.Visible = false;
                View.SelectGroupControl.Visible = true;
            }
        }
        #endregion

        private void ExecuteAction(ICollection<string> groupPaths)
        {
            var action = (ChangeGroupMemberHomeAction)View.Action;
            var resultsToDisplay = new List<OperationResult>();

            // Results are collected per group and per target. For example, 2 groups and 3 targets
            // give 6 results when both groups bind; if one group fails to bind, the list holds 3
            // results plus 1 error.
            foreach (string groupPath in groupPaths)
            {
                try
                {
                    var group = (IAdmGroup)BindToDirectoryObject(groupPath);

                    foreach (string targetObjectPath in SelectedTargetObjectPaths)
                    {
                        OperationResult result = action.Execute(group, targetObjectPath);
                        resultsToDisplay.Add(result);
                    }
                }
                catch (COMException ex)
                {
                    string objectName =
                        AdsiHelper.GetObjectFullName(new AdsPath(groupPath));

                    OperationResult result =
                        OperationResult.CreateErrorOperationResult(objectName, ex, null);

                    resultsToDisplay.Add(result);
                }
            }

            // Every collected result is shown before the redirect; a failure for one group does
            // not stop the other groups from being processed.
            DisplayResults(resultsToDisplay, false);
            View.Context.Response.Redirect("~/Default.aspx");
        }

        private void SelectGroupControl_SearchFilterBuild(
            object sender, Web.Common.UserControls.SearchFilterBuildEventArgs e)
        {
            var action = (ChangeGroupMemberHomeAction)View.Action;
            // The group search filter is built from the chosen target paths, so which groups are
            // offered can depend on the targets picked in step one.
            e.ResultFilter = action.BuildSelectGroupSearchFilter(
                SelectedTargetObjectPaths, View.Context);
        }

        private void SelectGroupControl_ObjectsSelected(object sender, EventArgs args)
        {
            // Every group the user selected is processed in one pass through ExecuteAction.
            ExecuteAction(View.SelectGroupControl.ObjectSelection.GetSelectedObjectPaths());
        }

        private void SelectGroupControl_Cancelled(object sender, EventArgs e)
        {
            Cancel();
        }
    }
}
