/*
 * Renders a membership grid for either members or parent groups, as chosen by subclasses through
 * InfoType, GridViewUsage and CreatePresenter. The grid comes with a show-nested checkbox and Add
 * and Remove buttons, and is wired to a client-side script component. The presenter is created
 * lazily. It supplies the checkbox and confirmation texts, the grid's asynchronous search-filter
 * builder, and the add and remove actions. The target path, additional filter and other settings
 * live in view state. The grid's search filter is kept in control state instead, so it survives
 * even when view state is disabled. Client commands arrive through the grid's CustomCommand event:
 * show-nested and add rebuild the filter builder, while remove is handled by a nested selected-row
 * operation.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Settings;
using Daldalio.Adaxes.Web.UI.Common;
using ScriptControlBase = Daldalio.Adaxes.Web.UI.Common.Controls.ScriptControlBase;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    [
    ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MembershipInfoControl.js"),
    ClientScriptComponentType("Daldalio.Adaxes.MembershipInfoControl")
    ]
    public abstract class MembershipInfoControl : ScriptControlBase, IMembershipInfoControl
    {
        /// <summary>
        /// The same name goes into the add dialog URL and into the script descriptor, so both sides
        /// see one callback name.
        /// </summary>
        private const string callbackMethodName = "MembershipInfoControl_SelectObjectCallback";
        /// <summary>
        /// These names are compared with the grid's CustomCommand names. Show-nested is matched
        /// ignoring case; add and remove must match exactly.
        /// </summary>
        private const string changeShowNestedCommandName = "changeShowNested";
        private const string removeMembershipItemsCommandName = "removeMembershipItems";
        private const string addMembershipItemsCommandName = "addMembershipItems";
        private const string defaultCssClass = "membershipCtrl";
        private const string gridViewPanelCssClass = "membershipCtrl-gridPnl";
        private const string gridViewFooterPanelCssClass = "membershipCtrl-footerPnl";
        private const string buttonsPanelCssClass = "membershipCtrl-buttonsPnl";

        /// <summary>
        /// Shared with the remove operation, which copies this reference when it is constructed.
        /// </summary>
        private MembershipInfoPresenter presenter;

        private Panel gridViewPanel;
        private DirectoryGridView gridView;
        private Panel footerPanel;
        private CheckBox showNestedCheckBox;
        private Panel buttonsPanel;
        private Button addButton;
        private Button removeButton;
        /// <summary>
        /// Created on first access through RemoveMembershipOperation, so it subscribes to the
        /// grid's commands only once.
        /// </summary>
        private RemoveMembershipItemOperation removeMembershipOperation;

        protected abstract MembershipInfoType InfoType { get; }

        protected abstract DirectoryGridViewUsage GridViewUsage { get; }

        protected abstract MembershipInfoPresenter CreatePresenter();

        [
        DefaultValue(""),
        Localizable(true),
        ClientProperty,
        ClientPropertyName("customConfirmation")
        ]
        public string CustomConfirmation
        {
            // Empty by default. When set, it is sent to the add dialog as the confirm URL
            // parameter.
            get { return ViewStateAccessor.GetValue("CustomConfirmation", string.Empty); }
            set { ViewStateAccessor.SetValue("CustomConfirmation", value); }
        }

        /// <summary>
        /// Setting replaces the whole class string, including the default footer class and "clear".
        /// Callers that want to keep those append with HtmlUtils.AddCssClass, as the membership
        /// section does.
        /// </summary>
        public string FooterPanelCssClass
        {
            get
            {
                EnsureChildControls();
                return footerPanel.CssClass;
            }
            set
            {
                EnsureChildControls();
                footerPanel.CssClass = value;
            }
        }

        /// <summary>
        /// Passed straight through to the grid; nothing is stored on this control.
        /// </summary>
        public string GridViewStatusTitle
        {
            get { return GridView.StatusTitle; }
            set { GridView.StatusTitle = value; }
        }

        public string GridViewPanelCssClass
        {
            get
            {
                EnsureChildControls();
                return gridViewPanel.CssClass;
            }
            set
            {
                EnsureChildControls();
                gridViewPanel.CssClass = value;
            }
        }

        /// <summary>
        /// Read-only here: the value comes from the checkbox, which is rendered disabled at first.
        /// </summary>
        public bool ShowNested
        {
            get
            {
                EnsureChildControls();
                return showNestedCheckBox.Checked;
            }
        }

        /// <summary>
        /// Empty until a section sets it from the target object. It is sent to the add dialog as
        /// the path parameter.
        /// </summary>
        public string TargetObjectPath
        {
            get { return ViewStateAccessor.GetValue("TargetObjectPath", string.Empty); }
            set { ViewStateAccessor.SetValue("TargetObjectPath", value); }
        }

        /// <summary>
        /// An extra filter, empty by default. It is handed to the presenter each time a grid filter
        /// builder is made, and sent to the add dialog as ldapFilter.
        /// </summary>
        public string AdditionalFilter
        {
            get { return ViewStateAccessor.GetValue("additionalFilter", string.Empty); }
            set { ViewStateAccessor.SetValue("additionalFilter", value); }
        }

        public void HideAddRemoveButtons()
        {
            // This may be called from a section's Configure, and buttonsPanel is only assigned in
            // CreateChildControls, so the controls are ensured first.
            EnsureChildControls();
            RemoveMembershipOperation.Visible = false;
            buttonsPanel.Visible = false;
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // Hiding always applies; showing acts only on a real change, so setting the same
                // value twice does not rebuild the filter.
                if (Visible != value || !value)
                {
                    base.Visible = value;
                    if (value)
                    {
                        EnsureGridViewInitialized();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the grid panel and a footer that holds the show-nested checkbox and the Add and
        /// Remove buttons. The checkbox and buttons are rendered disabled. The buttons have
        /// UseSubmitBehavior off, so they are not rendered as form submit buttons.
        /// </summary>
        protected override void CreateChildControls()
        {
            gridViewPanel = new Panel();
            gridViewPanel.CssClass = gridViewPanelCssClass;
            this.Controls.Add(gridViewPanel);
            gridView = new DirectoryGridView();
            gridView.ID = "Gr";
            gridViewPanel.Controls.Add(gridView);
            gridView.AllowPaging = true;
            gridView.DisplaySelectRowColumn = true;
            gridView.DisplayHeader = false;
            gridView.DisplaySelectedRowOperationsTitle = false;
            // Subtree scope lets a search cover the whole tree under its base, not just direct
            // children.
            gridView.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            // The usage comes from the subclass, so members and parent-groups grids can differ in
            // columns or behaviour without changes here.
            gridView.Usage = this.GridViewUsage;
            footerPanel = new Panel();
            footerPanel.CssClass = gridViewFooterPanelCssClass + " clear";
            this.Controls.Add(footerPanel);
            showNestedCheckBox = new CheckBox();
            showNestedCheckBox.ID = "SNested";
            footerPanel.Controls.Add(showNestedCheckBox);
            showNestedCheckBox.CssClass = "checkbox";
            showNestedCheckBox.Enabled = false;
            buttonsPanel = new Panel();
            buttonsPanel.ID = "BPanel";
            footerPanel.Controls.Add(buttonsPanel);
            buttonsPanel.CssClass = buttonsPanelCssClass;
            addButton = new Button();
            addButton.ID = "Add";
            buttonsPanel.Controls.Add(addButton);
            addButton.CssClass = "button";
            addButton.Text = global::Resources.Strings.AddWithDots;
            addButton.Enabled = false;
            addButton.UseSubmitBehavior = false;
            removeButton = new Button();
            removeButton.ID = "Remove";
            buttonsPanel.Controls.Add(removeButton);
            removeButton.CssClass = "button";
            removeButton.Text = global::Resources.Strings.Remove;
            removeButton.Enabled = false;
            removeButton.UseSubmitBehavior = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
            // Done in OnInit on every request, so the remove operation is registered with the grid
            // before postback events are raised.
            GridView.SelectedRowOperations.Add(RemoveMembershipOperation);
            // Without this call ASP.NET would not invoke SaveControlState and LoadControlState for
            // this control, and the grid filter would be lost between requests.
            this.Page.RegisterRequiresControlState(this);
            GridView.CustomCommand += new CommandEventHandler(this.Grid_CustomCommand);
            // Reading Presenter here is usually what first creates it, through the subclass's
            // CreatePresenter.
            showNestedCheckBox.Text = Presenter.ShowNestedCheckBoxText;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            // The script component needs a ScriptManager on the page. Without one, loading fails
            // with an InvalidOperationException.
            if (scriptManager == null)
            {
                string message = ExceptionHelper.FormatMessage(
                        global::Resources.Strings.ErrorScriptManagerRequiredTemplate,
                        typeof(ScriptManager).FullName);
                throw new InvalidOperationException(message);
            }
            // A hidden control gets no filter builder now; it gets one later, when Visible is set
            // to true.
            if (Visible)
            {
                EnsureGridViewInitialized();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Print mode restored from view state on a postback must be applied again. The
            // ForPrintView setter only runs when the property is assigned.
            if (ForPrintView)
            {
                MakeForPrintView();
            }
        }

        protected override void LoadControlState(object savedState)
        {
            // Null when nothing was saved; the grid's filter is then left as it is.
            if (savedState == null)
            {
                return;
            }
            // The pair holds the base state first and the grid's search filter second, matching
            // the order used by SaveControlState.
            Pair state = (Pair)savedState;
            base.LoadControlState(state.First);
            // With the filter restored, EnsureGridViewInitialized later sees it as non-empty and
            // does not build a new filter builder from the presenter.
            GridView.SearchFilter = ((string)state.Second);
        }

        protected override object SaveControlState()
        {
            object baseState = base.SaveControlState();
            // The grid may not have been built yet on this request, so child controls are ensured
            // before its filter is read.
            EnsureChildControls();
            object filterState = GridView.SearchFilter;
            return new Pair(baseState, filterState);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }
            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            EnsureChildControls();
            base.BuildScriptDescriptor(descriptor);
            // The property names given here must match those the
            // Daldalio.Adaxes.MembershipInfoControl script type reads.
            descriptor.AddElementProperty("addButton", addButton.ClientID);
            NameValueCollection urlParams = new NameValueCollection();
            BuildAddItemDialogUrlParams(urlParams);
            descriptor.AddProperty("addItemDialogUrl",
                UrlBuilder.BuildUrl(this.ResolveUrl(AddDialogUrl), urlParams));
            descriptor.AddComponentProperty("grid", GridView.ClientID);
            descriptor.AddElementProperty("removeButton", removeButton.ClientID);
            descriptor.AddProperty("selectObjectCallbackName", callbackMethodName);
            descriptor.AddElementProperty("showNestedCheckBox", showNestedCheckBox.ClientID);
            descriptor.AddProperty("unableOpenWindowPopupBlockerRes", global::Resources.ManageDirectoryStrings.UnableOpenWindowPopupBlocker);
            // The confirmation text comes from the presenter, so it depends on which subclass
            // created it.
            descriptor.AddProperty("removeItemsConfirmationRes", Presenter.RemoveItemsConfirmation);
        }

        [
        DefaultValue(""),
        UrlProperty
        ]
        public string AddDialogUrl
        {
            get { return ViewStateAccessor.GetValue("AddDialogUrl", string.Empty); }
            set { ViewStateAccessor.SetValue("AddDialogUrl", value); }
        }

        /// <summary>
        /// Kept in view state. Setting it to true applies print mode at once; setting it to false
        /// only clears the flag and does not show the buttons again.
        /// </summary>
        public bool ForPrintView
        {
            get { return ViewStateAccessor.GetValue("ForPrintView", false); }
            set
            {
                ViewStateAccessor.SetValue("ForPrintView", value);
                if (value)
                {
                    MakeForPrintView();
                }
            }
        }

        /// <summary>
        /// Stored on the grid as the message shown when the grid has no rows.
        /// </summary>
        public string NoObjectMessage
        {
            get { return GridView.EmptyContentMessage; }
            set { GridView.EmptyContentMessage = value; }
        }

        public string GridQueryStringControlKey
        {
            get { return GridView.QueryStringControlKey; }
            set { GridView.QueryStringControlKey = value; }
        }

        /// <summary>
        /// Created once on first use. The same instance serves this control and the remove
        /// operation.
        /// </summary>
        private MembershipInfoPresenter Presenter
        {
            get
            {
                if (presenter == null)
                {
                    presenter = CreatePresenter();
                }
                return presenter;
            }
        }

        /// <summary>
        /// Every access goes through EnsureChildControls, so the gridView field is not read before
        /// CreateChildControls assigns it.
        /// </summary>
        private DirectoryGridView GridView
        {
            get
            {
                EnsureChildControls();
                return gridView;
            }
        }

        private RemoveMembershipItemOperation RemoveMembershipOperation
        {
            get
            {
                if (removeMembershipOperation == null)
                {
                    removeMembershipOperation = new RemoveMembershipItemOperation(this);
                }
                return removeMembershipOperation;
            }
        }


        /// <summary>
        /// Subclasses may override this to add parameters. The base always adds path,
        /// callbackMethod and membershipInfo, and adds confirm and ldapFilter only when they are
        /// non-empty.
        /// </summary>
        protected virtual void BuildAddItemDialogUrlParams(NameValueCollection urlParams)
        {
            if (urlParams == null)
            {
                throw new ArgumentNullException("urlParams");
            }
            urlParams.Add("path", TargetObjectPath);
            urlParams.Add("callbackMethod", callbackMethodName);
            urlParams.Add("membershipInfo", UrlBuilder.ConvertEnumToString(InfoType));
            if (!string.IsNullOrEmpty(CustomConfirmation))
            {
                urlParams.Add("confirm", CustomConfirmation);
            }
            if (!string.IsNullOrEmpty(AdditionalFilter))
            {
                urlParams.Add("ldapFilter", AdditionalFilter);
            }
        }

        private void EnsureGridViewInitialized()
        {
            // An empty filter means no search is set up yet, for example on a first request. A
            // filter restored from control state skips this step.
            if (string.IsNullOrEmpty(GridView.SearchFilter))
            {
                GridView.SearchFilterAsyncBuilder = Presenter.CreateGridSearchFilterBuilder(GridView.SizeLimit, AdditionalFilter);
            }
        }

        private void MakeForPrintView()
        {
            EnsureChildControls();
            GridView.MakeForPrintView();
            // Only the Add and Remove panel is hidden; the grid's own print mode is handled by the
            // grid, and the checkbox stays.
            buttonsPanel.Visible = false;
        }

        private void Grid_CustomCommand(object sender, CommandEventArgs e)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(e.CommandName, changeShowNestedCommandName))
            {
                // Resets the shown pages before the search is rebuilt, so the view does not keep a
                // page range that belonged to the earlier result.
                GridView.PagesToDisplay = new PageRange(0, 0);
                // A new builder makes the grid search again with the current show-nested choice
                // and the additional filter.
                GridView.SearchFilterAsyncBuilder = Presenter.CreateGridSearchFilterBuilder(GridView.SizeLimit, AdditionalFilter);
            }
            else if (StringComparer.Ordinal.Equals(addMembershipItemsCommandName, e.CommandName))
            {
                // The command argument is a serialized string array of selected IDs. The presenter
                // adds them, and the builder is recreated so the grid reloads with the new items.
                string[] selectedIds = JavaScriptUtils.Deserialize<string[]>((string)e.CommandArgument);
                Presenter.AddItems(selectedIds);
                GridView.SearchFilterAsyncBuilder = Presenter.CreateGridSearchFilterBuilder(GridView.SizeLimit, AdditionalFilter);
            }
        }

        /// <summary>
        /// Selected-row operation for removal. It has no control or script type of its own and is
        /// not embedded. It is marked for execution only when the grid raises the remove command,
        /// and its executor comes from the presenter.
        /// </summary>
        private class RemoveMembershipItemOperation : GridViewSelectedRowOperation
        {
            private MembershipInfoPresenter presenter;

            public RemoveMembershipItemOperation(MembershipInfoControl parentControl)
            {
                // Going through parentControl.GridView ensures the grid exists before this
                // subscription is made.
                parentControl.GridView.CustomCommand
                        += new CommandEventHandler(Gr_CustomCommand);
                presenter = parentControl.Presenter;
            }

            public override bool IsEmbedded
            {
                get
                {
                    return false;
                }
            }

            protected override System.Web.UI.Control CreateControl()
            {
                return null;
            }

            protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
            {
                // The executor is created by the presenter, so removal of members and removal from
                // groups each follow their own presenter.
                return presenter.CreateExecuterForRemoveOperation();
            }

            private void Gr_CustomCommand(object sender, CommandEventArgs e)
            {
                if (StringComparer.Ordinal.Equals(removeMembershipItemsCommandName, e.CommandName))
                {
                    // The operation is flagged as to-be-executed before the selection event is
                    // raised, so handlers of that event already see it marked.
                    MustBeExecuted = true;
                    OnSelectedForExecution(EventArgs.Empty);
                }
            }

            protected override string ScriptTypeName
            {
                get { return null; }
            }
        }
    }
}
