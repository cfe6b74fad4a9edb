/*
 * Renders a directory object picker: a title, a content panel holding a nested control with a name
 * box, a search-base editor and a results grid, and a footer with the selected-object area and
 * OK/Cancel buttons. Search settings go into the grid at one of three points: on the first
 * PreRender when AutoStartSearch is on, when the grid raises the StartSearch command, or when the
 * name box fires a command. The isGridViewInitialized flag is kept in control state so that later
 * postbacks do not reset the grid. The selection moves between browser and server as JSON client
 * state through ObjectSelection. Client postbacks whose argument is "SelectObjects" or "Cancelled"
 * raise the ObjectsSelected or Cancelled events.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Utils;
using Strings = Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [RequiredScript(typeof(GridView.GridView))]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/SelectDirectoryObjectControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryObjectControl")]
    public class SelectDirectoryObjectControl : ScriptControlBase, ISelectDirectoryObjectControl,
        IControl, INamingContainer, IPostBackEventHandler
    {
        #region Constants

        /// <summary>
        /// The postback argument strings. BuildScriptDescriptor hands them to the browser as
        /// postback references, and RaisePostBackEvent matches them with an ordinal, case-sensitive
        /// comparison.
        /// </summary>
        private const string selectObjectsCommandName = "SelectObjects";
        private const string cancelledCommandName = "Cancelled";

        private const string defaultCssClass = "selectObjCtrl";
        private const string titlePanelCssClass = "selectObjCtrl-titlePnl";
        private const string contentPanelCssClass = "selectObjCtrl-contentPnl";
        private const string footerPanelCssClass = "selectObjCtrl-footerPnl";
        private const string selectedObjectsTitlePanelCssClass =
            "selectObjCtrl-selectedObjectsTitlePnl";
        private const string selectedObjectsContainerPanelCssClass =
            "selectObjCtrl-selectedObjectsContainerPnl";
        private const string noSelectedObjectsPanelCssClass = "selectObjCtrl-noSelectedObjectPnl";
        private const string selectedObjectsPanelCssClass = "selectObjCtrl-selectedObjectsPnl";
        private const string buttonsPanelCssClass = "selectObjCtrl-buttonsPnl";
        private const string selectButtonCssClass = "selectObjCtrl-selectBtn";
        private const string cancelButtonCssClass = "selectObjCtrl-cancelBtn";
        /// <summary>
        /// The command name that GridView_CustomCommand reacts to by pushing the current search
        /// settings into the grid.
        /// </summary>
        private const string startSearchCommandName = "StartSearch";

        #endregion

        #region Fields and constructor

        /// <summary>
        /// Keys into the control's Events list, one for each of the three custom events below.
        /// </summary>
        static private readonly object searchFilterBuildKey = new object();
        static private readonly object objectSelectedKey = new object();
        static private readonly object cancelledKey = new object();

        /// <summary>
        /// Created lazily by the ObjectSelection property and reused for the rest of the request.
        /// </summary>
        private DirectoryObjectSelection objectSelection;
        /// <summary>
        /// Set by SetGridSearchProperties and kept in control state, so OnPreRender applies search
        /// settings only on the first render.
        /// </summary>
        private bool isGridViewInitialized;

        private Label titleLabel;
        private Panel contentPanel;
        private SelectDirectoryObjectGridControl gridControl;
        private Panel footerPanel;
        private Label selectedObjectTitleLabel;
        private Button selectButton;
        private Button cancelButton;

        public SelectDirectoryObjectControl()
        {
            // Turns on client state, so that LoadClientState and SaveClientState carry the
            // selection on each round trip.
            EnabledClientState = true;
        }

        #endregion

        #region Public events
        
        /// <summary>
        /// Raised by SetGridSearchFilter before the name filter is added. A handler may supply a
        /// plain filter or an async filter builder on the arguments.
        /// </summary>
        public event EventHandler<SearchFilterBuildEventArgs> SearchFilterBuild
        {
            add { Events.AddHandler(searchFilterBuildKey, value); }
            remove { Events.RemoveHandler(searchFilterBuildKey, value); }
        }
        
        /// <summary>
        /// Raised from RaisePostBackEvent only when the postback carries the select argument and
        /// the selection is not empty.
        /// </summary>
        public event EventHandler ObjectsSelected
        {
            add { Events.AddHandler(objectSelectedKey, value); }
            remove { Events.RemoveHandler(objectSelectedKey, value); }
        }

        public event EventHandler Cancelled
        {
            add { Events.AddHandler(cancelledKey, value); }
            remove { Events.RemoveHandler(cancelledKey, value); }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Kept in view state and also sent to the client script as allowMultipleSelection.
        /// </summary>
        [ClientPropertyName("allowMultipleSelection")]
        [DefaultValue(false)]
        [ClientProperty]
        public bool AllowMultipleSelection
        {
            get { return ViewStateAccessor.GetValue("AllowMultipleSelection", false); }
            set { ViewStateAccessor.SetValue("AllowMultipleSelection", value); }
        }

        [DefaultValue(true)]
        public bool AllowSearchInAllDomains
        {
            // Like the other editor-backed properties, this one forwards to the child search-base
            // editor, so reading or writing it forces the child controls to be created.
            get { return BaseObjectEditor.AllowSearchInAllDomains; }
            set { BaseObjectEditor.AllowSearchInAllDomains = value; }
        }

        public string[] AllowedSearchRootNodePaths
        {
            get { return BaseObjectEditor.CustomRootNodePaths; }
            set { BaseObjectEditor.CustomRootNodePaths = value; }
        }

        [DefaultValue(true)]
        public bool AutoStartSearch
        {
            get { return ViewStateAccessor.GetValue("AutoStartSearch", true); }
            set { ViewStateAccessor.SetValue("AutoStartSearch", value); }
        }

        public bool DisplayOnlyBindableDomains
        {
            get { return BaseObjectEditor.DisplayOnlyBindableDomains; }
            set { BaseObjectEditor.DisplayOnlyBindableDomains = value; }
        }

        /// <summary>
        /// Builds the selection from the current HTTP context on first access, then returns the
        /// same instance.
        /// </summary>
        public DirectoryObjectSelection ObjectSelection
        {
            get
            {
                if (null == objectSelection)
                {
                    IHttpContext context = HttpContextImpl.GetCurrent(Context);
                    objectSelection = new DirectoryObjectSelection(context);
                }
                return objectSelection;
            }
        }

        /// <summary>
        /// The grid fields that are sent to the browser. The same list is used both to read and to
        /// write the selection JSON in client state, so it has to stay consistent between requests.
        /// </summary>
        public string[] PropertyNamesSerializedToClientSide
        {
            get { return GridView.FieldsSerializedToClientSide; }
            set { GridView.FieldsSerializedToClientSide = value; }
        }

        public bool RetrieveWellKnownSidsObject
        {
            get { return GridView.RetrieveWellKnownSidsObject; }
            set { GridView.RetrieveWellKnownSidsObject = value; }
        }

        #region UI related properties
        /// <summary>
        /// Kept in view state and sent to the client script as selectObjectConfirmation. It is
        /// empty by default.
        /// </summary>
        [ClientPropertyName("selectObjectConfirmation")]
        [ClientProperty]
        [DefaultValue("")]
        public string SelectObjectConfirmation
        {
            get { return ViewStateAccessor.GetValue("SelectObjectConfirmation", String.Empty); }
            set { ViewStateAccessor.SetValue("SelectObjectConfirmation", value); }
        }

        /// <summary>
        /// The path chosen in the search-base editor. SetGridSearchProperties reads it to decide
        /// where the grid starts searching.
        /// </summary>
        public string SearchBaseObjectPath
        {
            get { return BaseObjectEditor.SelectedObjectPath; }
            set { BaseObjectEditor.SelectedObjectPath = value; }
        }

        /// <summary>
        /// Reads and writes the title label directly. The label starts with Strings.SelectObject
        /// from CreateChildControls.
        /// </summary>
        [Localizable(true)]
        public string Title
        {
            get
            {
                EnsureChildControls();
                return titleLabel.Text;
            }
            set
            {
                EnsureChildControls();
                titleLabel.Text = value;
            }
        }

        /// <summary>
        /// When true, and the chosen base is its domain's default naming context, the grid searches
        /// from that server's RootDSE instead of the domain object.
        /// </summary>
        public bool DomainRootIsRootDse
        {
            get { return ViewStateAccessor.GetValue("domainRootIsRootDse", false); }
            set { ViewStateAccessor.SetValue("domainRootIsRootDse", value); }
        }

        #endregion UI related properties

        #endregion

        #region Control methods

        /// <summary>
        /// Handles postbacks built from the references in BuildScriptDescriptor. A select postback
        /// with an empty selection raises nothing, and arguments other than the two command names
        /// are ignored.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (StringComparer.Ordinal.Equals(eventArgument, selectObjectsCommandName))
            {
                if (ObjectSelection.IsEmpty)
                {
                    return;
                }

                OnObjectsSelected(EventArgs.Empty);
            }
            else if (StringComparer.Ordinal.Equals(eventArgument, cancelledCommandName))
            {
                OnCancelled(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the full child tree. contentPanel must be assigned before PopulateContentPanel
        /// runs, because that method adds the grid control through ContentPanel.
        /// </summary>
        protected override void CreateChildControls()
        {
            Panel titlePanel;
            titlePanel = new Panel();
            Controls.Add(titlePanel);
            titlePanel.CssClass = titlePanelCssClass;

            titleLabel = new Label();
            titlePanel.Controls.Add(titleLabel);
            titleLabel.Text = Strings.SelectObject;

            contentPanel = new Panel();
            Controls.Add(contentPanel);
            contentPanel.CssClass = contentPanelCssClass;

            // A virtual hook that creates gridControl. Many properties dereference that field, so
            // an override must still set it.
            PopulateContentPanel();

            footerPanel = new Panel();
            Controls.Add(footerPanel);
            footerPanel.CssClass = footerPanelCssClass;

            Panel selectedObjectsTitlePanel;
            selectedObjectsTitlePanel = new Panel();
            footerPanel.Controls.Add(selectedObjectsTitlePanel);
            selectedObjectsTitlePanel.CssClass = selectedObjectsTitlePanelCssClass;

            selectedObjectTitleLabel = new Label();
            selectedObjectsTitlePanel.Controls.Add(selectedObjectTitleLabel);
            selectedObjectTitleLabel.Text = Strings.SelectedObjects;

            Panel objectControlPanel = new Panel();
            footerPanel.Controls.Add(objectControlPanel);
            objectControlPanel.CssClass = selectedObjectsContainerPanelCssClass;

            Panel noSelectedObjectsPanel;
            noSelectedObjectsPanel = new Panel();
            objectControlPanel.Controls.Add(noSelectedObjectsPanel);
            noSelectedObjectsPanel.CssClass = "pane attentionPane " +
                noSelectedObjectsPanelCssClass;

            Label nosSelectedObjectsLabel = new Label();
            noSelectedObjectsPanel.Controls.Add(nosSelectedObjectsLabel);
            nosSelectedObjectsLabel.Text = Strings.NoSelectObjectDescription;

            Panel selectedObjectsPanel;
            selectedObjectsPanel = new Panel();
            objectControlPanel.Controls.Add(selectedObjectsPanel);
            selectedObjectsPanel.CssClass = "pane " + selectedObjectsPanelCssClass;

            // The selected-objects pane starts hidden on the client, while the attention pane
            // shows the no-selection text.
            selectedObjectsPanel.ClientVisible = false;

            Panel buttonsPanel = new Panel();
            footerPanel.Controls.Add(buttonsPanel);
            buttonsPanel.CssClass = buttonsPanelCssClass;

            selectButton = new Button();
            selectButton.ID = "SObjBtn";
            buttonsPanel.Controls.Add(selectButton);
            selectButton.CssClass = "button defaultButton " + selectButtonCssClass;
            // The OK button starts disabled on the server side.
            selectButton.Enabled = false;
            selectButton.Text = Strings.Ok;

            cancelButton = new Button();
            cancelButton.ID = "CancelBtn";
            // Renders the cancel button as a script postback rather than a form submit button, so
            // only the select button submits the form.
            cancelButton.UseSubmitBehavior = false;
            buttonsPanel.Controls.Add(cancelButton);
            cancelButton.CssClass = "button " + cancelButtonCssClass;
            cancelButton.Text = Strings.Cancel;

            // Binds the OK and Cancel buttons to the form-submit component. Fixed IDs keep the
            // generated client IDs stable across requests.
            FormSubmitComponent formSubmitComponent = new FormSubmitComponent();
            formSubmitComponent.ID = "FSComponent";
            buttonsPanel.Controls.Add(formSubmitComponent);
            formSubmitComponent.SubmitButton = selectButton;
            formSubmitComponent.CancelButton = cancelButton;
        }

        /// <summary>
        /// Creates the children early so the name box exists before it is registered. With a
        /// ScriptManager on the page its commands post back asynchronously. The control-state
        /// registration lets isGridViewInitialized survive postbacks.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            EnsureChildControls();

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager != null)
            {
                scriptManager.RegisterAsyncPostBackControl(SearchNameTextBox);
            }

            SearchNameTextBox.Command += SearchNameTextBox_Command;
            Page.RegisterRequiresControlState(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Starts the initial search only once: on a visible render, with AutoStartSearch on,
            // before any earlier initialization. After that the grid keeps the settings it already
            // has.
            if (Visible && !isGridViewInitialized && AutoStartSearch)
            {
                SetGridSearchProperties();
            }
        }

        /// <summary>
        /// Expects the Pair produced by SaveControlState: First is the base state and Second is the
        /// initialization flag. The two methods must keep the same layout.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            Pair pair = (Pair)savedState;
            base.LoadControlState(pair.First);

            isGridViewInitialized = (bool)pair.Second;
        }

        protected override object SaveControlState()
        {
            return new Pair(base.SaveControlState(), isGridViewInitialized);
        }

        #region Rendering
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
            
        }

        /// <summary>
        /// Passes the client script the icon folder, the fallback icon name, the delete icon URL,
        /// and two postback references whose arguments match the ones RaisePostBackEvent checks.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (null == descriptor)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("objectTypeIconsDir",
                ResolveUrl("~/Images/ObjectTypeIcons/"));
            descriptor.AddProperty("unknownObjectTypeIconFileName", "unknown.small.png");
            descriptor.AddProperty("deleteObjectIconUrl",
                ResolveUrl(CommonImages.BuildImageUrl("delete.black.png")));

            descriptor.AddProperty("objectsSelectedPostBackReference",
                Page.ClientScript.GetPostBackEventReference(this, selectObjectsCommandName));

            descriptor.AddProperty("cancelledPostBackReference",
                Page.ClientScript.GetPostBackEventReference(this, cancelledCommandName));
        }

        /// <summary>
        /// Adds the control's own CSS class after whatever classes the base builds.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (null == cssClassBuilder)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }
        #endregion Rendering

        #region Serialization

        /// <summary>
        /// Replaces the selection with the JSON posted by the browser, reading only the fields in
        /// PropertyNamesSerializedToClientSide. SaveClientState writes the same shape back.
        /// </summary>
        protected override void LoadClientState(string source)
        {
            ObjectSelection.DeserializeFromJson(source, PropertyNamesSerializedToClientSide);
        }

        protected override string SaveClientState()
        {
            return ObjectSelection.SerializeToJson(PropertyNamesSerializedToClientSide);
        }
        #endregion Serialization

        #endregion

        #region ISelectDirectoryObjectControl implementation

        #region UI related properties
        /// <summary>
        /// Kept in view state and exposed to the client script. Together with the cancel flag below
        /// it tells the browser whether to post back on its own.
        /// </summary>
        [ClientPropertyName("autoPostBackOnObjectsSelected")]
        [DefaultValue(false)]
        [ClientProperty]
        public bool AutoPostBackOnObjectsSelected
        {
            get { return ViewStateAccessor.GetValue("AutoPostBackOnObjectsSelected", false); }
            set { ViewStateAccessor.SetValue("AutoPostBackOnObjectsSelected", value); }
        }

        [ClientProperty]
        [ClientPropertyName("autoPostBackOnCancelled")]
        [DefaultValue(false)]
        public bool AutoPostBackOnCancelled
        {
            get { return ViewStateAccessor.GetValue("AutoPostBackOnCancelled", false); }
            set { ViewStateAccessor.SetValue("AutoPostBackOnCancelled", value); }
        }

        /// <summary>
        /// Sets the footer's server-side visibility. When it is false, the footer with the
        /// selection area and buttons is not rendered.
        /// </summary>
        public bool IsFooterPanelVisible
        {
            get { return FooterPanel.Visible; }
            set { FooterPanel.Visible = value; }
        }

        [Localizable(true)]
        public string SelectedObjectTitle
        {
            get
            {
                EnsureChildControls();
                return selectedObjectTitleLabel.Text;
            }
            set
            {
                EnsureChildControls();
                selectedObjectTitleLabel.Text = value;
            }
        }

        [Localizable(true)]
        public string NoObjectFoundMessage
        {
            // Forwards to the grid's empty-content text, which the nested grid view's constructor
            // sets to Strings.NoObjectsFound.
            get { return GridView.EmptyContentMessage; }
            set { GridView.EmptyContentMessage = value; }
        }

        #region Given Properties dropdrown
        public string SelectObjectButtonText
        {
            // Forwards to the OK button, whose text starts as Strings.Ok.
            get { return SelectButton.Text; }
            set { SelectButton.Text = value; }
        }
        #endregion  Given Properties dropdrown list

        public HorizontalPosition BrowseSearchRootRollupButtonDirection
        {
            get { return BaseObjectEditor.RollupButtonDirection; }
            set { BaseObjectEditor.RollupButtonDirection = value; }
        }
        #endregion UI related properties

        #endregion ISelectDirectoryObjectControl implementation

        #region Utilities

        /// <summary>
        /// These helper properties call EnsureChildControls, so callers can reach child controls at
        /// any point in the life cycle.
        /// </summary>
        private ExtendedTextBox SearchNameTextBox
        {
            get
            {
                EnsureChildControls();
                return gridControl.SearchNameTextBox;
            }
        }

        private DirectorySearchBaseObjectEditor BaseObjectEditor
        {
            get
            {
                EnsureChildControls();
                return gridControl.BaseObjectEditor;
            }
        }

        protected Panel ContentPanel
        {
            get
            {
                EnsureChildControls();
                return contentPanel;
            }
        }
      
        private DirectoryGridView GridView
        {
            get
            {
                EnsureChildControls();
                return gridControl.GridView;
            }
        }

        private Panel FooterPanel
        {
            get
            {
                EnsureChildControls();
                return footerPanel;
            }
        }

        private Button SelectButton
        {
            get
            {
                EnsureChildControls();
                return selectButton;
            }
        }

       /// <summary>
       /// Re-applies the search settings, sets the grid's PagesToDisplay to PageRange(0, 0), and
       /// calls Update so the grid reloads with the new filter and base.
       /// </summary>
       public void ReInit()
        {
            SetGridSearchProperties();
            GridView.PagesToDisplay = new PageRange(0, 0);
            GridView.Update();
        }
        
        #region Event raising methods

        /// <summary>
        /// Handlers may set ResultFilter or ResultAsyncFilterBuilder on the arguments. If no
        /// handler is attached, the arguments stay as constructed.
        /// </summary>
        protected virtual void OnSearchFilterBuild(SearchFilterBuildEventArgs args)
        {
            EventHandler<SearchFilterBuildEventArgs> eventHandler
                = (EventHandler<SearchFilterBuildEventArgs>)Events[searchFilterBuildKey];
            if (null != eventHandler)
            {
                eventHandler(this, args);
            }
        }
        
        protected virtual void OnObjectsSelected(EventArgs args)
        {
            EventHandler eventHandler = Events[objectSelectedKey] as EventHandler;
            if (null != eventHandler)
            {
                eventHandler(this, args);
            }
        }

        protected virtual void OnCancelled(EventArgs args)
        {
            EventHandler eventHandler = Events[cancelledKey] as EventHandler;
            if (null != eventHandler)
            {
                eventHandler(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Creates the nested search-and-grid control and subscribes to the grid's custom commands.
        /// This is how the StartSearch command reaches GridView_CustomCommand.
        /// </summary>
        protected virtual void PopulateContentPanel()
        {
            gridControl = new SelectDirectoryObjectGridControl();
            ContentPanel.Controls.Add(gridControl);

            gridControl.GridView.CustomCommand += GridView_CustomCommand;
        }

        /// <summary>
        /// Applies the filter first, then a subtree scope, then a base path chosen in three cases,
        /// and finally records that the grid is initialized. Example: with DomainRootIsRootDse on
        /// and a DN path equal to its domain's default naming context on server S, the base becomes
        /// the RootDSE path on S.
        /// </summary>
        private void SetGridSearchProperties()
        {
            SetGridSearchFilter();

            GridView.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            AdsPath selectedObjectPath = new AdsPath(BaseObjectEditor.SelectedObjectPath);
            // The namespace root (the whole directory) gives a null base path, leaving the choice of search root to
            // the grid.
            if (selectedObjectPath.PathType == AdsPathType.NamespaceRoot)
            {
                GridView.BaseObjectPath = null;
            }
            else if (DomainRootIsRootDse && IsDefaultNamingContext(selectedObjectPath))
            {
                string serverName = selectedObjectPath.Server;
                // Builds a path that targets the RootDSE entry on the same server as the chosen
                // object.
                string serverRootDsePath = new AdsPath(serverName, "RootDSE").ToString();
                GridView.BaseObjectPath = serverRootDsePath;
            }
            else
            {
                // In all other cases the editor's path is used as is.
                GridView.BaseObjectPath = BaseObjectEditor.SelectedObjectPath;
            }
            
            isGridViewInitialized = true;
        }

        /// <summary>
        /// True only for a DN path whose DN equals the default naming context of its domain;
        /// a domain that is not managed counts as false.
        /// </summary>
        private bool IsDefaultNamingContext(AdsPath adsPath)
        {
            bool result;
            if (adsPath.PathType == AdsPathType.DN)
            {
                // Resolves which domain the DN belongs to, then compares the DN with that managed
                // domain's default naming context using DN comparison.
                string domainDnsName = AdsiHelper.GetObjectDomain(adsPath);
                IHttpContext context = HttpContextImpl.GetCurrent(Context);
                // A new cache wrapper is built from the current HTTP context on each call.
                ManagedDomainCache cache = new ManagedDomainCache(context);
                try
                {
                    ManagedDomain domain = cache.GetDomain(domainDnsName);
                    result = DN.AreEqual(domain.DefaultNamingContext, adsPath.DN);
                }
                catch (InvalidDomainException)
                {
                    result = false;
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        #region Searching

        /// <summary>
        /// Raises SearchFilterBuild first, then ANDs the handler's result with the name filter. An
        /// async builder takes precedence over a plain filter. When the plain combination is null,
        /// the fallback (objectClass=*) lets the grid list every object under the base.
        /// </summary>
        private void SetGridSearchFilter()
        {
            SearchFilterBuildEventArgs eventArgs = new SearchFilterBuildEventArgs();
            OnSearchFilterBuild(eventArgs);
            
            string controlSpecificFilter = BuildControlSpecificFilter();

            if (eventArgs.ResultAsyncFilterBuilder != null)
            {
                AndCompositeAsyncFilterBuilder asyncFilterBuilder =
                    new AndCompositeAsyncFilterBuilder(eventArgs.ResultAsyncFilterBuilder,
                    controlSpecificFilter);
                GridView.SearchFilterAsyncBuilder = asyncFilterBuilder;
            }
            else
            {
                string searchFilter = FilterBuilder.CombineWithAnd(eventArgs.ResultFilter,
                    controlSpecificFilter);
                GridView.SearchFilter = (searchFilter == null) ? "(objectClass=*)" : searchFilter;
            }
        }

        /// <summary>
        /// A virtual hook for extra filter terms. By default it returns only the name part, which
        /// is null when the name box is empty.
        /// </summary>
        protected virtual string BuildControlSpecificFilter()
        {
            return GetObjectNameSearhFilterPart();
        }

        /// <summary>
        /// Empty text gives null, meaning no name restriction. Text without '*' becomes a single
        /// anr term. Text with '*' becomes an OR of an anr term plus one term for each of the 11
        /// listed attributes, 12 terms in all. Example: "jo*n" gives anr on "jon" ORed with name,
        /// givenName and the others built from "jo*n".
        /// </summary>
        private string GetObjectNameSearhFilterPart()
        {
            string searchText = SearchNameTextBox.Text;
            string filter = null;

            if (!String.IsNullOrEmpty(searchText))
            {
                if (searchText.IndexOf('*') < 0)
                {
                    filter = FilterBuilder.Create("anr", searchText);
                }
                else
                {
                    string[] attributeNames = new string[]
                    {
                        "name",
                        "givenName",
                        "sn",
                        "displayName",
                        "sAMAccountName",
                        "userPrincipalName",
                        "legacyExchangeDN",
                        "msDS-AdditionalSamAccountName",
                        "msDS-PhoneticDisplayName",
                        "msDS-PhoneticFirstName", 
                        "msDS-PhoneticLastName"
                    };
                    // The anr term uses the text with every asterisk removed. The attribute terms
                    // below keep the original text and pass true as the third argument.
                    string searchTextWithoutAsteriks = searchText.Replace(
                        '*'.ToString(CultureInfo.InvariantCulture), "");
                    StringBuilder filterBuilder = new StringBuilder();
                    filterBuilder.Append("(|");
                    filterBuilder.Append(FilterBuilder.Create("anr", searchTextWithoutAsteriks));
                    foreach (string attributeName in attributeNames)
                    {
                        filterBuilder.Append(FilterBuilder.Create(attributeName, searchText, true));
                    }
                    filterBuilder.Append(")");
                    filter = filterBuilder.ToString();
                }
            }

            return filter;
        }
      
        #endregion

        #region Control event handlers

        /// <summary>
        /// Only the StartSearch command re-applies the search settings, and other grid commands are
        /// ignored. This path does not reset pages or call Update, unlike ReInit.
        /// </summary>
        private void GridView_CustomCommand(object sender, CommandEventArgs commandEventArgs)
        {
            if (StringComparer.Ordinal.Equals(commandEventArgs.CommandName, startSearchCommandName))
            {
                SetGridSearchProperties();
            }
        }

        /// <summary>
        /// Reloads the grid for any command from the name box, whatever its command name.
        /// </summary>
        private void SearchNameTextBox_Command(object sender, CommandEventArgs commandEventArgs)
        {
            ReInit();
        }

        #endregion

        #endregion

        #region IControl Implementation

        /// <summary>
        /// Explicit IControl events that forward to the Control base events of the same name.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion

        #region SelectDirectoryObjectGridView Childclass

        /// <summary>
        /// A grid preset for picking objects: paged, sortable, with a header, with no select-row
        /// column, links or row operations, and resizable down to a minimum width of 750.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryObjectGridView")]
        private class SelectDirectoryObjectGridView : DirectoryGridView
        {
            public SelectDirectoryObjectGridView()
                : base()
            {
                AllowPaging = true;
                AllowSorting = true;
                ColumnChooserHorizontalPosition = HorizontalPosition.Left;
                DisplayHeader = true;
                DisplaySelectRowColumn = false;
                DoNotDisplayLinks = true;
                DisplaySelectedRowOperations = false;

                Usage = DirectoryGridViewUsage.SelectObjectControl;
                
                EmptyContentMessage = Strings.NoObjectsFound;
                NotInitializedMessage = Strings.ClickToDisplayObjects;
                Resizable = true;
                ResizeMinWidth = 750;
            }

        }
        
        /// <summary>
        /// Lays out a single-row table holding the name box and the search-base editor, with the
        /// grid placed below the table. The outer control reaches all three through properties that
        /// create the children on demand.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryObjectGridControl")]
        private class SelectDirectoryObjectGridControl : ScriptControlBase
        {
            private const string defaultCssClass = "selectObjCtrl-sGridCtrl";
            private const string searchParamsPanelCssClass = "selectObjCtrl-sParamsPnl";
            private const string searchParamsTableCssClass = "selectObjCtrl-sParamsTbl";
            private const string searchNameCellCssClass = "selectObjCtrl-sNameCell";
            private const string searchBaseCellCssClass = "selectObjCtrl-sBaseCell";

            private ExtendedTextBox searchNameTextBox;
        
            private DirectorySearchBaseObjectEditor baseObjectEditor;
        
            private SelectDirectoryObjectGridView gridView;
            
            protected override void CreateChildControls()
            {
                base.CreateChildControls();
                Panel searchParamsPanel = new Panel();
                Controls.Add(searchParamsPanel);
                searchParamsPanel.CssClass = searchParamsPanelCssClass + " pane defaultPane";

                Table searchParamsTable = new Table();
                searchParamsPanel.Controls.Add(searchParamsTable);
                searchParamsTable.CssClass = searchParamsTableCssClass;

                TableRow searchParamsRow = new TableRow();
                searchParamsTable.Rows.Add(searchParamsRow);

                TableCell searchNameCell = new TableCell();
                searchParamsRow.Cells.Add(searchNameCell);
                searchNameCell.CssClass = searchNameCellCssClass;

                searchNameTextBox = new ExtendedTextBox();
                searchNameTextBox.ID = "SNameTBox";
                searchNameCell.Controls.Add(searchNameTextBox);
                searchNameTextBox.CssClass = "searchExTBox";
                searchNameTextBox.CueText = Strings.EnterNameForSearch;
                searchNameTextBox.ToolTip = Strings.SelectObjectNameToolTip;
                searchNameTextBox.ButtonWidth = 19;
                // The default command and the single button both use "Search". The outer handler
                // ignores the name and calls ReInit either way.
                searchNameTextBox.DefaultCommandName = "Search";
                searchNameTextBox.Buttons.Add(new ExtendedTextBoxButtonInfo(
                    "Search", 0, Strings.Search));

                TableCell searchBaseCell = new TableCell();
                searchParamsRow.Cells.Add(searchBaseCell);
                searchBaseCell.CssClass = searchBaseCellCssClass;

                baseObjectEditor = new DirectorySearchBaseObjectEditor();
                searchBaseCell.Controls.Add(baseObjectEditor);
                // The label width is parsed from a localized resource string with the invariant
                // culture.
                baseObjectEditor.DropDownListSelectedValueLabelWidth = 
                    new System.Web.UI.WebControls.Unit(Strings.SelectObjectDropDownSelectValueWidth, CultureInfo.InvariantCulture);
                baseObjectEditor.Title = Strings.LookIn;
                baseObjectEditor.IsTitleEmbedded = true;
                // The grid is added directly to this control after the search panel, not inside
                // the table.
                gridView = new SelectDirectoryObjectGridView();
                gridView.ID = "GView";
                
                Controls.Add(gridView);
            }

            #region API

            #region Styles
            protected override HtmlTextWriterTag TagKey
            {
                get { return HtmlTextWriterTag.Div; }
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (null == cssClassBuilder)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);
                HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
            }
            #endregion Styles

            #region Properties

            public SelectDirectoryObjectGridView GridView
            {
                get
                {
                    EnsureChildControls();
                    return gridView;
                }
            }

            public ExtendedTextBox SearchNameTextBox
            {
                get
                {
                    EnsureChildControls();
                    return searchNameTextBox;
                }
            }

            public DirectorySearchBaseObjectEditor BaseObjectEditor
            {
                get
                {
                    EnsureChildControls();
                    return baseObjectEditor;
                }
            }
            #endregion Properties

            #endregion API
        }

        #endregion

    }
}
