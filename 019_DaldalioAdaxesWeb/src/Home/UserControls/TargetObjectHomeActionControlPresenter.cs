/*
 * Base presenter for home actions that work on chosen directory objects. The chosen paths live in
 * one list that is saved to and restored from control state as a string array. InitView sets up
 * the picker from the action's settings. LoadView auto-selects the current user or a configured
 * object while the list is still empty. Picker selections are validated by the action before
 * TargetObjectsAreSelected stores them. Subclasses override TargetObjectsAreSelected to react to a
 * selection and call the base method to store the paths; the title names the object when exactly
 * one is held.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Represents a base presenter class for <see cref="ITargetObjectHomeActionControl"/>.
    /// </summary>
    /// <typeparam name="T">
    /// <see cref="ITargetObjectHomeActionControl"/>or descendant type
    /// </typeparam>
    public abstract class TargetObjectHomeActionControlPresenter<T>: HomeActionControlPresenter<T>
        where T: ITargetObjectHomeActionControl
    {
        /// <summary>
        /// This single list backs SelectedTargetObjectPaths, and subclasses change it through that
        /// property or through TargetObjectsAreSelected.
        /// </summary>
        private List<string> selectedTargetObjectPaths = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetObjectHomeActionControlPresenter{T}"/> class.
        /// </summary>
        /// <param name="view">The view instance.</param>
        protected TargetObjectHomeActionControlPresenter(T view): base(view)
        {
        }

        protected override bool RequiredControlState
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The list's contents are replaced by the array that SaveControlState returned on the
        /// previous request.
        /// </summary>
        protected override void LoadControlState(object state)
        {
            selectedTargetObjectPaths.Clear();
            selectedTargetObjectPaths.AddRange((string[])state);
        }

        protected override object SaveControlState()
        {
            // The list is copied into an array, so the saved state does not share the live list.
            string[] result = new string[selectedTargetObjectPaths.Count];
            selectedTargetObjectPaths.CopyTo(result, 0);
            return result;
        }

        protected override void InitView()
        {
            base.InitView();

            TargetObjectHomeAction action =
                (TargetObjectHomeAction)View.Action;

            View.SelectTargetObjectControl.Title = action.SelectTargetObjectControlTitle;
            // Multiple selection comes from the action itself, not from its
            // TargetObjectSelectionInfo.
            View.SelectTargetObjectControl.AllowMultipleSelection =
                action.AllowMultipleSelection;
            View.SelectTargetObjectControl.AutoStartSearch =
                action.TargetObjectSelectionInfo.AutoStartSearch;

            if (action.TargetObjectSelectionInfo.BaseContainerPath != null)
            {
                string searchRootPath =
                    action.TargetObjectSelectionInfo.BaseContainerPath.ToString();

                View.SelectTargetObjectControl.AllowedSearchRootNodePaths =
                    new string[] { searchRootPath };
            }
            else
            {
                View.SelectTargetObjectControl.AllowSearchInAllDomains = true;
            }

            View.SelectTargetObjectControl.SearchFilterBuild
                += SelectObjectControl_SearchFilterBuild;
            View.SelectTargetObjectControl.ObjectsSelected
                += SelectObjectControl_ObjectsSelected;
            View.SelectTargetObjectControl.Cancelled
                += SelectObjectControl_Cancelled;
        }

        protected override void LoadView()
        {
            base.LoadView();

            TargetObjectHomeAction action =
                (TargetObjectHomeAction)View.Action;

            // Auto-selection runs only while no paths are held, so paths restored from control
            // state or set by a subclass are kept.
            if (selectedTargetObjectPaths.Count > 0)
            {
                return;
            }

            if (action.TargetObjectSelectionInfo.SelectionType ==
                TargetObjectSelectionType.SelectSelf)
            {
                // A null AdmObject for the current user ends the action with an error. Users from
                // an unmanaged domain get a message naming their normalized domain; other users
                // get the not-allowed-to-read-self message.
                if (CurrentUserInfo.AdmObject == null)
                {
                    string errorDescription;
                    if (CurrentUserInfo.IsUserFromUnmanagedDomain)
                    {
                        PrincipalCracker pc = new PrincipalCracker(View.Context.CurrentUser.Name);
                        errorDescription = String.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorExecuteActionUnmanagedDomainTemplate,
                            pc.NormalizedDomainName);
                    }
                    else
                    {
                        errorDescription = Strings.ErrorExecuteActionNotAllowedReadSelf;
                    }
                    var result = new OperationResult(
                        errorDescription,
                        OperationResultType.Error);
                    View.Page.DisplayResult(result);
                    View.Context.Response.Redirect("~/Default.aspx");
                    return;
                }

                string[] objectPaths = new string[]
                {
                    CurrentUserInfo.AdmObject.ADsPath
                };

                try
                {
                    ValidateTargetObjects(objectPaths);
                }
                catch (InvalidTargetObjectException ex)
                {
                    OperationResult result =
                        OperationResult.CreateErrorOperationResult(ex, null);
                    View.Page.DisplayResult(result);
                    View.Context.Response.Redirect("~/Default.aspx");
                }

                // The current user's path goes through TargetObjectsAreSelected, so subclass
                // overrides react to it as they would to a picked object.
                TargetObjectsAreSelected(new string[]
                {
                    CurrentUserInfo.AdmObject.ADsPath
                });

                return;
            }

            if (action.TargetObjectSelectionInfo.SelectionType ==
                TargetObjectSelectionType.SelectSpecificObject)
            {
                // The configured object's path is passed on as a one-element list.
                string[] objectPaths = new string[]
                {
                    action.TargetObjectSelectionInfo.SelectSpecificObjectPath.ToString()
                };

                TargetObjectsAreSelected(objectPaths);
                return;
            }
        }

        protected override string GetTitle()
        {
            // With exactly one path the title is the action name, a dash, and the HTML-encoded
            // object name; zero or several paths use the base title.
            if (SelectedTargetObjectPaths.Count == 1)
            {
                string objectName = AdsiHelper.ExtractObjectName(SelectedTargetObjectPaths[0]);
                return String.Format(
                    CultureInfo.CurrentCulture,
                    "{0} - {1}",
                    View.Action.Name,
                    HttpUtility.HtmlEncode(objectName));
            }
            else
            {
                return base.GetTitle();
            }
        }

        protected IList<string> SelectedTargetObjectPaths
        {
            get { return selectedTargetObjectPaths; }
        }

        /// <summary>
        /// This replaces, rather than appends to, the stored paths. Overrides call it so the new
        /// selection is kept.
        /// </summary>
        protected virtual void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            selectedTargetObjectPaths.Clear();
            selectedTargetObjectPaths.AddRange(selectedObjectPaths);
        }

        private void SelectObjectControl_SearchFilterBuild(
            object sender, Web.Common.UserControls.SearchFilterBuildEventArgs e)
        {
            TargetObjectHomeAction action = (TargetObjectHomeAction)View.Action;
            BuildSelectObjectFilterContext context =
                new BuildSelectObjectFilterContext(
                    View.SelectTargetObjectControl.SearchBaseObjectPath,
                    View.Context);
            action.BuildTargetObjectSearchFilter(context);

            // An asynchronous filter builder takes precedence; when one is set, the plain
            // ResultFilter is not assigned.
            if (context.ResultFilterAsyncBuilder != null)
            {
                e.ResultAsyncFilterBuilder = context.ResultFilterAsyncBuilder;
                return;
            }

            e.ResultFilter = context.ResultFilter;
        }

        private void ValidateTargetObjects(IList<string> selectedObjectPaths)
        {
            TargetObjectHomeAction action = (TargetObjectHomeAction)View.Action;
            action.ValidateTargetObjects(selectedObjectPaths, View.Context);
        }

        private void SelectObjectControl_ObjectsSelected(object sender, EventArgs args)
        {
            string[] selectedObjectPaths =
                        View.SelectTargetObjectControl.ObjectSelection.GetSelectedObjectPaths();

            try
            {
                // A failed validation shows the error and returns, leaving the stored paths and
                // the visible picker as they were.
                ValidateTargetObjects(selectedObjectPaths);
            }
            catch (InvalidTargetObjectException ex)
            {
                OperationResult result =
                    OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
                return;
            }

            TargetObjectsAreSelected(selectedObjectPaths);
        }

        private void SelectObjectControl_Cancelled(object sender, EventArgs e)
        {
            Cancel();
        }
    }
}
