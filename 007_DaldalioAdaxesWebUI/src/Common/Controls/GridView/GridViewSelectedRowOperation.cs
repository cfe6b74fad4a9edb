/*
 * Models operations run on selected rows of a grid view, along with a membership-selection
 * operation and its add-members variant. The base class holds the owning grid and the
 * OperationPanel passed to CreateControl. OnOperationAddToGridView sets the grid once,
 * OnOperationRemoveFromGridView clears it, and the panel's visibility follows the Visible
 * property. The membership operation renders an object-selection link; picking objects stores
 * their paths, sets MustBeExecuted and raises SelectedForExecution, and CreateExecutor later hands
 * those paths to the executor. AddMembersGridViewOperation builds the link's filter from
 * configuration and hides itself in AdjustUI when the grid content does not allow adding members.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
    /// <summary>
    /// A base class for custom objects manipulation operation,
    /// that is performed based on the selected row in the
    /// <see cref="System.Web.UI.WebControls.GridView">GridView</see> control.
    /// </summary>
    public abstract class GridViewSelectedRowOperation : IGridViewSelectedRowOperation
    {
        ////////////////////////////////////////////////////////////////////////////////
        // Fields
        
        private bool mustBeExecuted;
        /// <summary>
        /// Derived operations use it as the text of the control they create.
        /// </summary>
        private string title;
        /// <summary>
        /// Set through AcceptExecutionResult and read back by derived classes through
        /// ExecutionResult.
        /// </summary>
        private object executionResult;
        /// <summary>
        /// Non-null only between OnOperationAddToGridView and OnOperationRemoveFromGridView, so an
        /// operation belongs to at most one grid at a time.
        /// </summary>
        private GridView parentGridView;
        /// <summary>
        /// Set by CreateControl(OperationPanel). Until then, Visible changes are kept only in the
        /// field and are applied when the panel arrives.
        /// </summary>
        private OperationPanel controlParentPanel;
        /// <summary>
        /// Operations start out visible.
        /// </summary>
        private bool visible = true;
        private bool displayedInMoreActions;
        private OperationParametersBaseElement configurationParameters;
        /// <summary>
        /// Backing delegate for SelectedForExecution. Handlers are combined and removed by hand and
        /// invoked by OnSelectedForExecution.
        /// </summary>
        private EventHandler selectedForExecutionDelegat;

        ////////////////////////////////////////////////////////////////////////////////
        // Events

        public event EventHandler SelectedForExecution
        {
            add { selectedForExecutionDelegat = (EventHandler)Delegate.Combine(selectedForExecutionDelegat, value); }
            remove { selectedForExecutionDelegat = (EventHandler)Delegate.Remove(selectedForExecutionDelegat, value); }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // Abstracts
        
        public virtual bool IsEmbedded
        {
            // Returns true unless a derived class overrides it.
            get { return true; }
        }

        /// <summary>
        /// Client class name used by BuildScriptDescriptor; when it is null, no descriptor is
        /// produced.
        /// </summary>
        protected abstract string ScriptTypeName { get; }

        ////////////////////////////////////////////////////////////////////////////////
        // Properties

        OperationParametersBaseElement IGridViewSelectedRowOperation.ConfigurationParameters
        {
            // These explicit interface members forward to the public properties. MustBeExecuted is
            // read-only through the interface, while DisplayedInMoreActions can be set through it
            // even though its public setter is protected.
            get { return ConfigurationParameters; }
            set { ConfigurationParameters = value; }
        }

        bool IGridViewSelectedRowOperation.DisplayedInMoreActions
        {
            get { return DisplayedInMoreActions; }
            set { DisplayedInMoreActions = value; }
        }

        bool IGridViewSelectedRowOperation.MustBeExecuted
        {
            get { return MustBeExecuted; }
        }

        bool IGridViewSelectedRowOperation.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        public Panel ControlParentPanel
        {
            // Null until CreateControl(OperationPanel) has run.
            get { return controlParentPanel; }
        }

        /// <summary>
        /// Gets or sets parameters that defined in configuration file.
        /// </summary>
        /// <value>
        /// The <see cref="Daldalio.Adaxes.Web.Configuration.OperationParametersBaseElement">OperationParametersBaseElement</see>
        /// that contains operation parameters that defined in web.config file.
        /// </value>
        public OperationParametersBaseElement ConfigurationParameters
        {
            get
            {
                return configurationParameters;
            }
            set
            {
                configurationParameters = value;
            }
        }

        public bool DisplayedInMoreActions
        {
            get
            {
                return displayedInMoreActions;
            }
            // Besides derived classes, the explicit interface setter can change it; CreateControl
            // reads it to decide whether the panel shows its icon.
            protected set
            {
                displayedInMoreActions = value;
            }
        }

        /// <summary>
        /// Specifies whether to execute operation immediatly after postback,
        /// that has been caused by it, or to delay execution until event that
        /// specified to be end for this operation.
        /// </summary>
        /// <value>
        /// <b>true</b> to execute operation immediatly after postback,
        /// otherwise, or <b>false</b> to delay the execution of the operation.
        /// </value>
        public bool MustBeExecuted
        {
            get { return mustBeExecuted; }
            // SelectMembershipGridViewOperation sets it to true once objects are picked; the base
            // class never resets it.
            protected set { mustBeExecuted = value; }
        }

        /// <summary>
        /// Gets or sets caption that displayed for the operation in the UI.
        /// </summary>
        /// <value>
        /// A <see cref="String">String</see> that represents the title of the
        /// operation.
        /// </value>
        [System.ComponentModel.Localizable(true)]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the operation is visible.
        /// </summary>
        /// <value><b>true</b> - visible, <b>false</b> - hidden.</value>
        public bool Visible
        {
            get { return visible; }
            set
            {
                // When the panel exists, its visibility is updated immediately; otherwise
                // CreateControl copies the stored value later.
                visible = value;
                if (controlParentPanel != null)
                {
                    controlParentPanel.Visible = visible;
                }
            }
        }

        protected GridView ParentGridView
        {
            get { return parentGridView; }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // Methods

        protected abstract IGridViewSelectedRowOperationExecutor CreateExecutor();

        public ScriptClassDescriptor BuildScriptDescriptor()
        {
            // An operation without a client class gets no descriptor, and
            // AddScriptDescriptorParameters is not called for it.
            if (ScriptTypeName == null)
            {
                return null;
            }

            ScriptClassDescriptor descriptor = new ScriptClassDescriptor(ScriptTypeName);
            AddScriptDescriptorParameters(descriptor);
            return descriptor;
        }

        /// <summary>
        /// Specifies operation's <see cref="System.Web.UI.Control">control</see>
        /// that placed in the operation control panel.
        /// </summary>
        /// <param name="parentPanel">
        /// A reference to the <see cref="Daldalio.Adaxes.Web.UI.Common.Controls.GridView.OperationPanel">OperationPanel</see>
        /// where the control should be placed.
        /// </param>
        public virtual void CreateControl(OperationPanel parentPanel)
        {
            if (parentPanel == null)
            {
                throw new ArgumentNullException("parentPanel");
            }

            // The panel is recorded before the control is created, so Visible changes made
            // afterwards also reach it.
            controlParentPanel = parentPanel;
            controlParentPanel.Visible = Visible;

            Control control = CreateControl();
            controlParentPanel.ContentCell.Controls.Add(control);

            // The panel's icon is shown only for operations listed under more actions; for all
            // others it is hidden.
            if (displayedInMoreActions)
            {
                parentPanel.IsIconVisible = true;
                return;
            }

            parentPanel.IsIconVisible = false;
        }

        public virtual void OnOperationAddToGridView(GridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            // Adding an operation that already belongs to a grid throws InvalidOperationException,
            // so it must be removed first.
            if (parentGridView != null)
            {
                throw new InvalidOperationException(global::Resources.CommonStrings.ErrorOperationAlreadyUsed);
            }

            parentGridView = gridView;
        }

        public virtual void OnOperationRemoveFromGridView()
        {
            // Removing an operation that is not attached throws InvalidOperationException through
            // EnsureOperationIsUsedByGridView.
            EnsureOperationIsUsedByGridView();
            parentGridView = null;
        }

        protected void AcceptExecutionResult(object result)
        {
            executionResult = result;
        }

        protected virtual void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            // controlParentPanelID is passed only once the panel exists, giving the client script
            // the panel's rendered ID.
            if (controlParentPanel != null)
            {
                descriptor.InitParams.Add("controlParentPanelID", controlParentPanel.ClientID);
            }
        }

        protected abstract Control CreateControl();

        /// <summary>
        /// Does nothing by default; overrides may hide the operation depending on the current grid
        /// contents.
        /// </summary>
        protected virtual void AdjustUI(GridViewOperationAdjustUIContext context) { }

        protected object ExecutionResult
        {
            get { return executionResult; }
        }

        protected virtual void Init(object initData) { }

        /// <summary>
        /// Raises SelectedForExecution with this operation as sender; does nothing when no handler
        /// is attached.
        /// </summary>
        protected virtual void OnSelectedForExecution(EventArgs args)
        {
            if (selectedForExecutionDelegat != null)
            {
                selectedForExecutionDelegat(this, args);
            }
        }

        protected void EnsureOperationIsUsedByGridView()
        {
            if (parentGridView == null)
            {
                throw new InvalidOperationException(global::Resources.CommonStrings.ErrorOperationNotUsed);
            }
        }

        void IGridViewSelectedRowOperation.AcceptExecutionResult(object result)
        {
            AcceptExecutionResult(result);
        }

        void IGridViewSelectedRowOperation.AdjustUI(GridViewOperationAdjustUIContext context)
        {
            AdjustUI(context);
        }

        IGridViewSelectedRowOperationExecutor IGridViewSelectedRowOperation.CreateExecutor()
        {
            return CreateExecutor();
        }

        void IGridViewSelectedRowOperation.Init(object initData)
        {
            Init(initData);
        }
    }


    public abstract class SelectMembershipGridViewOperation : GridViewSelectedRowOperation
    {
        /// <summary>
        /// The HTTP context passed in at construction; AddMembersGridViewOperation uses it to build
        /// its additional filter.
        /// </summary>
        private Daldalio.Adaxes.Web.Common.IHttpContext context;

        protected SelectMembershipGridViewOperation(Daldalio.Adaxes.Web.Common.IHttpContext context)
        {
            this.context = context;
        }

        protected abstract UI.ManageDirectory.Controls.MembershipInfoType MembershipType { get; }

        protected override string ScriptTypeName
        {
            get { return "Daldalio.Adaxes.SelectMembershipOperation"; }
        }

        /// <summary>
        /// Builds the selection link with the fixed ID SelectMembershipLink, Title as its text and
        /// the derived class's membership type. LdapFilter and DomainName are set only when
        /// non-empty; otherwise the link keeps its own defaults.
        /// </summary>
        protected override Control CreateControl()
        {
            Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.SelectDirectoryObjectLink link
                = new Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.SelectDirectoryObjectLink();
            link.ID = "SelectMembershipLink";
            link.CssClass = "grid-operation-link";
            link.Text = Title;
            link.SelectObjectPageUrl = "~/SelectGroupMembershipObject.aspx";
            link.MembershipType = MembershipType;

            string filter = BuildFilterFromConfig();

            if (!string.IsNullOrEmpty(filter))
            {
                link.LdapFilter = filter;
            }

            string domainName = GetDomainName();
            if (!string.IsNullOrEmpty(domainName))
            {
                link.DomainName = domainName;
            }

            // Each later selection on this link overwrites the stored paths.
            link.ObjectsSelected += ObjectsSelected;
            return link;
        }

        protected Daldalio.Adaxes.Web.Common.IHttpContext Context
        {
            get { return context; }
        }

        private System.Collections.ObjectModel.ReadOnlyCollection<string> selectedObjectPaths;
        protected System.Collections.ObjectModel.ReadOnlyCollection<string> SelectedObjectPaths
        {
            get
            {
                // Before any selection, or if the event supplied null, an empty read-only
                // collection is returned, so executors never receive null.
                if (selectedObjectPaths == null)
                {
                    selectedObjectPaths = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new string[] { });
                }

                return selectedObjectPaths;
            }
        }

        private void ObjectsSelected(object sender, Daldalio.Adaxes.Web.Common.UserControls.DirectoryObjectSelectedEventArgs args)
        {
            selectedObjectPaths = args.SelectedObjectPaths;
            // MustBeExecuted is set before the event is raised, so handlers of
            // SelectedForExecution already see the operation as ready to run.
            this.MustBeExecuted = true;
            this.OnSelectedForExecution(EventArgs.Empty);
        }

        protected virtual string BuildFilterFromConfig()
        {
            // Null means no filter is set on the selection link.
            return null;
        }

        /// <summary>
        /// Returns the domain of the grid's base object only when the parent grid is a
        /// DirectoryGridView whose BaseObjectPath parses as a DN path. Any other grid, an empty
        /// path or another path type yields null.
        /// </summary>
        private string GetDomainName()
        {
            DirectoryGridView directoryGridView =
                this.ParentGridView as DirectoryGridView;

            if (directoryGridView != null)
            {
                string baseObjectPath = directoryGridView.BaseObjectPath;
                if (!string.IsNullOrEmpty(baseObjectPath))
                {
                    Adsi.AdsPath path = new Adsi.AdsPath(baseObjectPath);
                    if (path.PathType == Adsi.AdsPathType.DN)
                    {
                        return Web.Utils.AdsiHelper.GetObjectDomain(path);
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Performs adding new members to group operation.
    /// </summary>
    public class AddMembersGridViewOperation : SelectMembershipGridViewOperation
    {
        /// <summary>
        /// Initializes a new instance of the class with initial properties.
        /// </summary>
        /// <param name="context">
        /// An <see cref="Daldalio.Adaxes.Web.Common.IHttpContext">IHttpContext</see> interface
        /// that represents the current HTTP context.
        /// </param>
        public AddMembersGridViewOperation(Daldalio.Adaxes.Web.Common.IHttpContext context)
            : base(context)
        {
        }

        protected override UI.ManageDirectory.Controls.MembershipInfoType MembershipType
        {
            get { return Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.MembershipInfoType.Member; }
        }

        /// <summary>
        /// Returns null when the configuration is not a members parameters element or when
        /// filtering is disabled. For example, with only Ldap selected and LdapFilter
        /// (department=Sales), filter is that string and objectType stays 0, so BuildFilter(0,
        /// "(department=Sales)") is returned. With only Selected, the configured object types are
        /// passed with a null filter.
        /// </summary>
        protected override string BuildFilterFromConfig()
        {
            Configuration.ManageDirectory.DirectoryObjectMembersOperationParametersElement parameters =
                this.ConfigurationParameters as Configuration.ManageDirectory.DirectoryObjectMembersOperationParametersElement;

            if (parameters != null)
            {
                Configuration.ManageDirectory.DirectoryObjectMembersParametersElement membersParameters
                    = parameters.Parameters;

                if (membersParameters.Enabled)
                {
                    Configuration.ManageDirectory.MemberFilterSelection filterSelection =
                        membersParameters.FilterSelection;

                    string filter = null;
                    // Zero means no object type restriction.
                    Web.Search.SearchObjectTypes objectType = 0;

                    // The Unknown flag (older settings) turns on both the LDAP filter and the object type restriction.
                    if ((filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Ldap) != 0
                        || (filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Unknown) != 0)
                    {
                        filter = membersParameters.LdapFilter;
                    }

                    if ((filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Selected) != 0
                        || (filterSelection & Configuration.ManageDirectory.MemberFilterSelection.Unknown) != 0)
                    {
                        objectType = membersParameters.ObjectType;
                    }

                    if (!string.IsNullOrEmpty(filter) || objectType != 0)
                    {
                        Web.Utils.AdditionalFilterBuilder filterBuilder
                            = new Web.Utils.AdditionalFilterBuilder(this.Context);

                        return filterBuilder.BuildFilter(objectType, filter);
                    }
                    else
                    {
                        // Filtering is enabled but neither part produced anything, so the negation
                        // of (objectClass=*) is returned; no directory object matches it, so
                        // nothing can be selected.
                        return Ldap.FilterBuilder.CreateNegation("(objectClass=*)");
                    }
                }
            }

            return null;
        }

        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
        {
            // The executor receives the paths captured by the last selection, or an empty
            // collection if there was none.
            return new AddMembersOperationExecutor(SelectedObjectPaths);
        }

        protected override void AdjustUI(GridViewOperationAdjustUIContext gridViewContext)
        {
            if (gridViewContext == null)
            {
                throw new ArgumentNullException("gridViewContext");
            }

            base.AdjustUI(gridViewContext);

            // The operation stays hidden unless the grid has fetched at least one group object.
            if (!gridViewContext.IsAnyObjectOfTypeFetched(
                ParentGridView, new string[] { "group" }))
            {
                Visible = false;
                return;
            }

            // It is also hidden when the member property cannot be modified; setting Visible hides
            // the parent panel as well.
            if (!gridViewContext.CanPropertyBeModified("member"))
            {
                Visible = false;
                return;
            }
        }
    }
}
