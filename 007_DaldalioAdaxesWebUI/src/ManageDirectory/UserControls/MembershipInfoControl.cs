/*
 * Lists one directory object's group membership in a grid, either its members or the groups it
 * belongs to depending on InfoType, with Add and Remove buttons and a show-nested checkbox driven
 * by a client script component. A presenter, chosen lazily from InfoType, builds the grid's search
 * filter and performs add and remove. Grid custom commands come back here: changeShowNested and
 * addMembershipItems rebuild the filter, while removeMembershipItems triggers the nested remove
 * operation. The grid's search filter is kept in control state between postbacks.
 * BuildScriptDescriptor passes the client component its element IDs, the add dialog URL and
 * localized strings.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Utils;
using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

#endregion

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MembershipInfoControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.MembershipInfoControl")]
    public class MembershipInfoControl : ScriptUserControlBase, IMembershipInfoControl
    {
        /// <summary>
        /// The same name goes into the add dialog URL and into selectObjectCallbackName, so the
        /// dialog and the client component agree on which callback to use.
        /// </summary>
        private const string callbackMethodName = "MembershipInfoControl_SelectObjectCallback";
        
        /// <summary>
        /// changeShowNested is matched ignoring case; the add and remove commands must match
        /// exactly.
        /// </summary>
        private const string changeShowNestedCommandName = "changeShowNested";
        private const string removeMembershipItemsCommandName = "removeMembershipItems";
        private const string addMembershipItemsCommandName = "addMembershipItems";

        /// <summary>
        /// Cached after the first Presenter access and never replaced for the life of the control
        /// instance.
        /// </summary>
        private MembershipInfoPresenter presenter;

        protected DirectoryGridView Gr;
        protected CheckBox ShowNestedCheckBox;
        protected Panel ButtonsPanel;
        protected Button AddButton;
        protected Button RemoveButton;

        #region Public Properties

        #region IMembershipInfoControl Members

        public bool ShowNested
        {
            get { return this.ShowNestedCheckBox.Checked; }
        }
        
        public string TargetObjectPath
        {
            // Stored in view state so it survives postbacks; it reads as an empty string until
            // set.
            get { return ViewStateAccessor.GetValue("TargetObjectPath", string.Empty); }
            set { ViewStateAccessor.SetValue("TargetObjectPath", value); }
        }

        #endregion

        #region IView Members
        [DefaultValue("")]
        [UrlProperty]
        public string AddDialogUrl
        {
            get { return this.ViewStateAccessor.GetValue("AddDialogUrl", string.Empty); }
            set { this.ViewStateAccessor.SetValue("AddDialogUrl", value); }
        }

        public bool ForPrintView
        {
            get { return ViewStateAccessor.GetValue("ForPrintView", false); }
            // Setting true switches to print mode immediately. OnPreRender applies it again, so a
            // value restored from view state on a postback also takes effect.
            set
            {
                ViewStateAccessor.SetValue("ForPrintView", value);
                if (value)
                {
                    MakeForPrintView();
                }
            }
        }

        public MembershipInfoType InfoType
        {
            // If the value was never set, the control behaves as a MemberOf list.
            get { return ViewStateAccessor.GetValue("InfoType", MembershipInfoType.MemberOf); }
            set { ViewStateAccessor.SetValue("InfoType", value); }
        }
        public string NoObjectMessage
        {
            get { return Gr.EmptyContentMessage; }
            set { Gr.EmptyContentMessage = value; }
        }

        public string ParentViewName
        {
            get { return Gr.ParentViewName; }
            set { Gr.ParentViewName = value; }
        }

        #endregion

        #endregion

        #region Private And Protected Properties

        private MembershipInfoPresenter Presenter
        {
            get
            {
                // The presenter type is fixed on first access: Member gives MemberInfoPresenter,
                // and any other value gives MemberOfInfoPresenter. Because OnInit already reads
                // Presenter, InfoType must be set declaratively or before Init; view state is not
                // yet loaded at that point on a postback.
                if (presenter == null)
                {
                    if (this.InfoType == MembershipInfoType.Member)
                    {
                        this.presenter = new MemberInfoPresenter(this);
                    }
                    else
                    {
                        this.presenter = new MemberOfInfoPresenter(this);
                    }
                }
                return this.presenter;
            }
        }

        #endregion

        #region Events Handling

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (this.IsPostBack == false)
            {
                // The selectable description column is set up only on the first request.
                Gr.Columns.SetSelectableColumnsVisiblity("description");
            }
            // The operation's constructor reads Presenter and subscribes itself to the grid's
            // CustomCommand, which forces the presenter to be created here.
            this.Gr.SelectedRowOperations.Add(new RemoveMembershipItemOperation(this));

            // Without this registration ASP.NET would not call LoadControlState and
            // SaveControlState, and the grid's search filter would be lost on postback.
            this.Page.RegisterRequiresControlState(this);
            this.Gr.CustomCommand += new CommandEventHandler(Grid_CustomCommand);

            // The Add and Remove buttons appear only when the Browse component is enabled in the
            // web interface configuration.
            ButtonsPanel.Visible = ((ComponentElement)WebInterfaceSection.ReadOnlyInstance.BrowseComponent).Enabled;
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            if (IsPostBack == false)
            {
                // On later postbacks the filter comes from control state, or is rebuilt by the
                // grid command handler.
                Gr.SearchFilterAsyncBuilder = Presenter.CreateGridSearchFilterBuilder();
            }
            ScriptManager manager = ScriptManager.GetCurrent(this.Page);
            // The client component needs a ScriptManager on the page; without one, this throws
            // InvalidOperationException naming the ScriptManager type.
            if (manager == null)
            {
                string msg = ExceptionHelper.FormatMessage(
                    global::Resources.Strings.ErrorScriptManagerRequiredTemplate,
                    typeof(ScriptManager).FullName);
                throw new InvalidOperationException(msg);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (ForPrintView)
            {
                MakeForPrintView();
            }
        }

        #region Control State

        protected override void LoadControlState(object savedState)
        {
            // Null means nothing was saved. Otherwise the state is the grid's search filter string
            // written by SaveControlState.
            if (savedState == null)
            {
                return;
            }

            Gr.SearchFilter = (string)savedState;
        }
        protected override object SaveControlState()
        {
            return Gr.SearchFilter;
        }

        #endregion

        #endregion

        #region Print Mode

        /// <summary>
        /// Makes control members to be representable in print mode.
        /// </summary>
        private void MakeForPrintView()
        {
            Gr.MakeForPrintView();
            ButtonsPanel.Visible = false;
        }
        
        #endregion

        private void Grid_CustomCommand(object sender, CommandEventArgs e)
        {
            // Toggling nested membership changes the query, so the page range is reset and the
            // filter rebuilt through the presenter, which reads ShowNested.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                    e.CommandName, changeShowNestedCommandName))
            {
                Gr.PagesToDisplay = new PageRange(0, 0);
                Gr.SearchFilterAsyncBuilder = this.Presenter.CreateGridSearchFilterBuilder();
                return;
            }
            if (StringComparer.Ordinal.Equals(addMembershipItemsCommandName, e.CommandName))
            {
                // The client sends the chosen object paths as a JSON string array. They are added
                // through the presenter, and then the filter is rebuilt so the grid shows the new
                // items. Other commands, such as removeMembershipItems, are left to the remove
                // operation's own handler.
                string[] paths = JavaScriptUtils.Deserialize<string[]>((string)e.CommandArgument);
                this.Presenter.AddItems(paths);
                Gr.SearchFilterAsyncBuilder = this.Presenter.CreateGridSearchFilterBuilder();
            }
        }
        
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            // A null descriptor throws before the base class adds anything.
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            base.BuildScriptDescriptor(descriptor);

            descriptor.AddElementProperty("addButton", AddButton.ClientID);
            
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("path", this.TargetObjectPath);
            parameters.Add("callbackMethod", callbackMethodName);
            parameters.Add("membershipInfo", UrlBuilder.ConvertEnumToString(this.InfoType));
            // The dialog URL is AddDialogUrl resolved against this control, with query parameters
            // for the target path, the callback name and InfoType converted to a string.
            descriptor.AddProperty("addItemDialogUrl", UrlBuilder.BuildUrl(ResolveUrl(this.AddDialogUrl), parameters));

            descriptor.AddComponentProperty("grid", Gr.ClientID);
            descriptor.AddElementProperty("removeButton", RemoveButton.ClientID);
            descriptor.AddProperty("selectObjectCallbackName", callbackMethodName);
            descriptor.AddElementProperty("showNestedCheckBox", ShowNestedCheckBox.ClientID);
            
            descriptor.AddProperty("unableOpenWindowPopupBlockerRes", global::Resources.ManageDirectoryStrings.UnableOpenWindowPopupBlocker);
            // The confirmation text comes from the presenter, so it depends on InfoType like the
            // checkbox text.
            descriptor.AddProperty("removeItemsConfirmationRes", this.Presenter.RemoveItemsConfirmation);
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            // Reading Presenter here depends on InfoType already being final, because the
            // presenter is cached.
            this.ShowNestedCheckBox.Text = this.Presenter.ShowNestedCheckBoxText;
        }

        /// <summary>
        /// A grid row operation with no embedded control and no client script type; its executor
        /// comes from the presenter. It runs only when the grid raises the removeMembershipItems
        /// command.
        /// </summary>
        private class RemoveMembershipItemOperation : GridViewSelectedRowOperation
        {
            private MembershipInfoPresenter presenter;

            public RemoveMembershipItemOperation(MembershipInfoControl parentControl)
            {
                // Subscribing here lets the operation react to removeMembershipItems separately
                // from the parent's Grid_CustomCommand.
                parentControl.Gr.CustomCommand += new CommandEventHandler(Gr_CustomCommand);
                this.presenter = parentControl.Presenter;
            }

            public override bool IsEmbedded
            {
                get { return false; }
            }
            protected override string ScriptTypeName
            {
                get { return null; }
            }
            protected override Control CreateControl()
            {
                return null;
            }
            protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
            {
                return this.presenter.CreateExecuterForRemoveOperation();
            }

            private void Gr_CustomCommand(object sender, CommandEventArgs e)
            {
                if (StringComparer.Ordinal.Equals(removeMembershipItemsCommandName, e.CommandName))
                {
                    // Marks the operation to run on the selected rows and raises the selection
                    // event so the grid executes it through the executor from CreateExecutor.
                    this.MustBeExecuted = true;
                    OnSelectedForExecution(EventArgs.Empty);
                }
            }
        }
    }
}
