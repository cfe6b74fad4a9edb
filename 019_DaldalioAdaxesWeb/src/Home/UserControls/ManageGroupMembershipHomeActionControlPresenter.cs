using System;
using System.Globalization;
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Presenter for the group-membership action: step 1 picks a single group, step 2 shows the
    /// member editor for it. The picked group path is kept in control state across postbacks.
    /// </summary>
    public class ManageGroupMembershipHomeActionControlPresenter
        : HomeActionControlPresenter<IManageGroupMembershipHomeActionControl>
    {
        /// <summary>
        /// The path of the currently managed group
        /// </summary>
        private string selectedGroupPath;
 

        /// <summary>
        /// Initializes a new instance of the ManageGroupMembershipHomeActionControlPresenter class.
        /// </summary>
        /// <param name="view">The <see cref="IManageGroupMembershipHomeActionControl"/> instance controled by the presenter.</param>
        public ManageGroupMembershipHomeActionControlPresenter(
            IManageGroupMembershipHomeActionControl view)
            : base(view)
        {
        }
        
        /// <summary>
        /// Gets a value indicating whether synchronization of presenter's control state by the view is
        /// required.
        /// </summary>
        protected override bool RequiredControlState
        {
            // Must stay true, otherwise the selected group path is not saved between postbacks and
            // the user falls back to group selection.
            get { return true; }
        }


        /// <summary>
        /// Loads the presenter control state.
        /// </summary>
        /// <param name="state">An object containing presenter control state which is serialized by the view.
        /// </param>
        protected override void LoadControlState(object state)
        {
            // The state is either null, meaning no group is chosen yet, or the path that
            // SaveControlState returned.
            selectedGroupPath = (string)state;
        }


        /// <summary>
        /// Persists only the selected group path. A null value means the page is still at the
        /// selection step.
        /// </summary>
        protected override object SaveControlState()
        {
            return selectedGroupPath;
        }


        /// <summary>
        /// Inits the view.
        /// </summary>
        protected override void InitView()
        {
            base.InitView();

            var action = (ManageGroupMembershipHomeAction)View.Action;

            View.SelectGroupControl.Title = Strings.SelectGroupToManaged;
            View.SelectGroupControl.AllowMultipleSelection = false;
            // With no base container configured, the search spans all domains. Otherwise it is
            // limited to that single container.
            View.SelectGroupControl.AutoStartSearch = action.GroupSelection.AutoStartSearch;
            if (action.GroupSelection.BaseContainerPath != null)
            {
                string baseContainer = action.GroupSelection.BaseContainerPath.ToString();
                View.SelectGroupControl.AllowedSearchRootNodePaths = new[] { baseContainer };
            }
            else
            {
                View.SelectGroupControl.AllowSearchInAllDomains = true;
            }

            // These handlers are attached on every init, because event subscriptions do not
            // survive a postback.
            View.SelectGroupControl.SearchFilterBuild += SelectGroupControl_SearchFilterBuild;
            View.SelectGroupControl.ObjectsSelected += SelectGroupControl_ObjectsSelected;
            View.SelectGroupControl.Cancelled += SelectGroupControl_Cancelled;

            if (!string.IsNullOrEmpty(action.Confirmation))
            {
                View.GroupMemberEditor.CustomConfirmation = action.Confirmation;
            }
        }


    #region Private Methods

        /// <summary>
        /// Loads the view.
        /// </summary>
        protected override void LoadView()
        {
            base.LoadView();

            var action = (ManageGroupMembershipHomeAction)View.Action;

            // A forced group only fills an empty selection, so a path restored from control state
            // is never overwritten.
            if (selectedGroupPath == null && action.GroupSelection.ForcedSelectedGroupPath != null)
            {
                selectedGroupPath = action.GroupSelection.ForcedSelectedGroupPath.ToString();
            }

            // Manage controls visibility.
            AdjustControlsVisibility();
        }


        /// <summary>
        /// Performs additional set up for the view specific to the <see cref="HomeActionControl.PreRender"/> handler.
        /// </summary>
        protected override void PreRenderView()
        {
            var action = (ManageGroupMembershipHomeAction)View.Action;

            // Step numbers are set only when the user actually picks the group. A forced group
            // leaves the base step handling untouched.
            if (action.GroupSelection.ForcedSelectedGroupPath == null)
            {
                StepNumber = selectedGroupPath == null ? 1 : 2;
            }

            base.PreRenderView();
        }


        protected override string GetTitle()
        {
            // Once a group is chosen, the title becomes the action name plus the group name, for
            // example "Edit Members - Sales".
            return selectedGroupPath == null
                ? base.GetTitle()
                : string.Format(CultureInfo.CurrentCulture,
                                "{0} - {1}",
                                View.Action.Name,
                                AdsiHelper.ExtractObjectName(selectedGroupPath));
        }


        /// <summary>
        /// Adjusts the control visibility.
        /// </summary>
        private void AdjustControlsVisibility()
        {
            if (selectedGroupPath == null)
            {
                View.SelectGroupControl.Visible = true;
                View.GroupMemberEditor.Visible = false;
            }
            else
            {
                View.SelectGroupControl.Visible = false;
                View.GroupMemberEditor.TargetObjectPath = selectedGroupPath;
                View.GroupMemberEditor.GridViewStatusTitle =
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.MembersOfGroupTemplate,
                        AdsiHelper.ExtractObjectName(new AdsPath(selectedGroupPath)));
                var action = (ManageGroupMembershipHomeAction) View.Action;
                if (!action.AllowEditing)
                {
                    View.GroupMemberEditor.HideAddRemoveButtons();
                }
                
                // apply the members additional filter here
                string filter = null;
                // None means no object-type restriction. An Unknown selection applies both the
                // LDAP filter and the object types.
                SearchObjectTypes searchObjectTypes = SearchObjectTypes.None;
                Configuration.ManageDirectory.MemberFilterSelection filterSelection =
                    action.FilterSelection;
                if ((filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Ldap) != 0 ||
                    (filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Unknown) != 0)
                {
                    filter = action.LdapFilter;
                }
                if ((filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Selected) != 0 ||
                    (filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Unknown) != 0)
                {
                    searchObjectTypes = action.ObjectTypes;
                }
                // The additional filter is set only when there is something to apply, so an empty
                // filter never narrows the member list.
                if (!string.IsNullOrEmpty(filter) || searchObjectTypes != SearchObjectTypes.None)
                {
                    var filterBuilder = new AdditionalFilterBuilder(View.Context);
                    View.GroupMemberEditor.AdditionalFilter =
                      filterBuilder.BuildFilter(searchObjectTypes, filter);
                }
                
                View.GroupMemberEditor.Visible = true;
            }
        }


        /// <summary>
        /// Handles Selected event of the <see cref="View.SelectGroupControl"/> control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SelectGroupControl_ObjectsSelected(object sender, EventArgs e)
        {
            var selectedObjectPaths = View.SelectGroupControl.ObjectSelection.GetSelectedObjectPaths();

            // Check if no any group is selected.
            if (selectedObjectPaths.Length == 0)
            {
                // An empty selection leaves the page on the selection step.
                return;
            }

            // Multiple selection is off, so only the first path is used.
            selectedGroupPath = selectedObjectPaths[0];
            AdjustControlsVisibility();
        }


        private void SelectGroupControl_Cancelled(object sender, EventArgs e)
        {
            Cancel();
        }


        /// <summary>
        /// Handles SearchFilterBuild event of the <see cref="View.SelectGroupControl"/> control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="Daldalio.Adaxes.Web.Common.UserControls.SearchFilterBuildEventArgs"/>
        /// instance containing the event data.</param>
        private void SelectGroupControl_SearchFilterBuild(object sender, SearchFilterBuildEventArgs e)
        {
            var action = (ManageGroupMembershipHomeAction) View.Action;
            // The search filter always comes from the action's group-selection settings, whatever
            // the control would otherwise build.
            e.ResultFilter = action.GroupSelection.BuildSearchFilter(null);
        }

    #endregion
    }
}
