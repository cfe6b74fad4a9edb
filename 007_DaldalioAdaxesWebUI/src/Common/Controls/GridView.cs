/*
 * Implements an abstract AJAX grid control whose whole content sits in a conditional UpdatePanel:
 * a content panel that switches between empty, non-empty and not-initialized views, plus a
 * pending-operation panel. A presenter supplied by the subclass configures the grid in
 * InitControl, runs in OnLoad, and loads data through an async PreRenderComplete task. Commands
 * arrive either as "name:argument" postback strings or as bubbled CommandEventArgs from child
 * controls. They are dispatched through a static handler table or the CustomCommand event, and
 * each one ends with Update() so the panel is re-rendered. Paging, sorting, page size and column
 * choices travel in control state, while the pending operation id and per-column data travel as
 * JSON client state. WereParametersChanged is recorded only between OnLoad on a postback and
 * OnPreRender.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Permissions;
using System.Threading;
using System.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Abstract base for grid views: subclasses supply the presenter through CreatePresenter and
	/// may extend columns, operations and the control state container; the nested private classes
	/// build and render every part of the grid's markup.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.GridView")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/GridView.js")]
	[RequiredScript(typeof(RollupButton))]
	[RequiredScript(typeof(BalloonExtender))]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class GridView : ScriptControlBase, IGridView, IView, INamingContainer, IPostBackEventHandler
	{
		#region Public Fields

		/// <summary>
		/// Splits a postback argument at its first occurrence, so "changePage:3" gives command
		/// "changePage" with argument "3".
		/// </summary>
		internal const char CommandDataSeparator = ':';

		/// <summary>
		/// These names are the keys of KnownCommandHandlers; any other command name is raised
		/// through the CustomCommand event instead.
		/// </summary>
		internal const string ChangePageCommandName = "changePage";
		internal const string SortCommandName = "sort";
		internal const string UpdateCommandName = "update";
		internal const string PageSizeChangeCommandName = "pageSizeChange";
		internal const string ShowMoreCommandName = "showMore";
		internal const string OperationSelectedForExecutionCommandName = "operationSelectedForExecution";
		internal const string RefreshCommandName = "refresh";
		internal const string ColumnChooseCommandName = "columnChoose";
		
		#endregion

		#region Constructors

		/// <summary>
		/// Client state is enabled so that SaveClientState and LoadClientState round-trip the
		/// pending operation id and each column's client data.
		/// </summary>
		protected GridView()
		{
			this.EnabledClientState = true;
		}

		#endregion

		#region IView Implementation

		/// <summary>
		/// Wraps the current ASP.NET context in the IHttpContext abstraction on every access.
		/// </summary>
		IHttpContext IView.Context
		{
			get {return HttpContextImpl.GetCurrent(Context);}
		}

		/// <summary>
		/// Throws InvalidOperationException when the hosting page does not implement IPage, so the
		/// grid can only be used on such pages.
		/// </summary>
		IPage IView.Page
		{
			get
			{
				var page = Page as IPage;
				if (page == null)
				{
					throw new InvalidOperationException();
				}
				return page;
			}
		}

		#endregion

		#region IGridView Implementation

		// properties

		bool IGridView.AllowPaging
		{
			get {return this.AllowPaging;}
		}

		/// <summary>
		/// The explicit IGridView members forward to the grid's own members, so code holding only
		/// an IGridView reads and writes the same state, including the change tracking done by the
		/// setters.
		/// </summary>
		ICollection<IGridViewColumn> IGridView.Columns
		{
			get {return this.Columns;}
		}

		IGridViewContentPanel IGridView.ContentPanel
		{
			get {return this.ContentPanel;}
		}

		ICollection<string> IGridView.ExtraRequiredFieldNames
		{
			get {return this.ExtraRequiredFieldNames;}
		}

		bool IGridView.MustBeUpdated
		{
			get {return this.MustBeUpdated;}
		}

		ICollection<IGridViewSelectedRowOperation> IGridView.SelectedRowOperations
		{
			get {return this.SelectedRowOperations;}
		}

		PageRange IGridView.PagesToDisplay
		{
			get {return PagesToDisplay;}
			set {PagesToDisplay = value;}
		}

		int IGridView.PageSize
		{
			get {return PageSize;}
			set {PageSize = value;}
		}

		string IGridView.ParentViewName
		{
			get {return ParentViewName;}
		}

		bool IGridView.PersistData
		{
			get {return PersistData;}
		}

		IGridViewPendingPanel IGridView.PendingPanel
		{
			get {return PendingPanel;}
		}

		int IGridView.PendingOperationId
		{
			get { return PendingOperationId; }
			set { PendingOperationId = value; }
		}

		int IGridView.SizeLimit
		{
			get {return SizeLimit;}
			set {SizeLimit = value;}
		}

		GridSortOptions IGridView.SortingOptions
		{
			get {return SortingOptions;}
			set {SortingOptions = value;}
		}

		bool IGridView.WereParametersChanged
		{
			get { return WereParametersChanged; }
		}

		// methods

		void IGridView.Update()
		{
			this.Update();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The setter writes and flags a change only when the value differs; the flag itself is
		/// also ignored outside the tracking window described on WereParametersChanged.
		/// </summary>
		[DefaultValue(false)]
		public bool AllowPaging
		{
			get {return ViewStateAccessor.GetValue("AllowPaging", false);}
			set
			{
				if (AllowPaging != value)
				{
					ViewStateAccessor.SetValue("AllowPaging", value);
					WereParametersChanged = true;
				}
			}
		}

		[DefaultValue(false)]
		public bool AllowSorting
		{
			get {return ViewStateAccessor.GetValue("AllowSorting", false);}
			set
			{
				if (AllowSorting != value)
				{
					ViewStateAccessor.SetValue("AllowSorting", value);
					WereParametersChanged = true;
				}
			}
		}

		/// <summary>
		/// Created on first access through the virtual CreateColumns, whose base version puts the
		/// select-row column first in the collection.
		/// </summary>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridViewColumnCollection Columns
		{
			get
			{
				if (this.columns == null)
				{
					this.columns = this.CreateColumns();
				}
				return this.columns;
			}
		}

		/// <summary>
		/// The position is kept on the column chooser control itself; EnsureChildControls builds
		/// the child tree first so the chooser exists even when this is set from markup.
		/// </summary>
		public HorizontalPosition ColumnChooserHorizontalPosition
		{
			get
			{
				EnsureChildControls();
				return contentPanel.NonEmptyContentPanel.ColumnChooser.HorizontalPosition;
			}
			set
			{
				EnsureChildControls();
				contentPanel.NonEmptyContentPanel.ColumnChooser.HorizontalPosition = value;
			}
		}

		public virtual GridViewElement ConfigurationElement
		{
			get { return configurationElement; }
			set { configurationElement = value; }
		}

		/// <summary>
		/// Forces the child controls to exist before handing out the content panel, so callers
		/// never receive null.
		/// </summary>
		public IGridViewContentPanel ContentPanel
		{
			get
			{
				EnsureChildControls();
				return contentPanel;
			}
		}

		public bool DoNotDisplayLinks
		{
			get {return this.ViewStateAccessor.GetValue("DoNotDisplayLinks", false);}
			set {this.ViewStateAccessor.SetValue("DoNotDisplayLinks", value);}
		}

		/// <summary>
		/// The message is held by the empty-content panel's label rather than by this control's
		/// view state.
		/// </summary>
		[Localizable(true)]
		public string EmptyContentMessage
		{
			get
			{
				EnsureChildControls();
				return contentPanel.EmptyContentPanel.MessageLabel.Text;
			}
			set
			{
				EnsureChildControls();
				contentPanel.EmptyContentPanel.MessageLabel.Text = value;
			}
		}

		[DefaultValue("")]
		public string DataRowCssClass
		{
			get { return ViewStateAccessor.GetValue("DataRowCssClass", ""); }
			set { ViewStateAccessor.SetValue("DataRowCssClass", value); }
		}

		[DefaultValue("")]
		public string DataRowAltCssClass
		{
			get { return ViewStateAccessor.GetValue("DataRowAltCssClass", ""); }
			set { ViewStateAccessor.SetValue("DataRowAltCssClass", value); }
		}

		/// <summary>
		/// Controls whether BindDataRows emits a header row and shows the column chooser; when
		/// false, the chooser is hidden.
		/// </summary>
		public bool DisplayHeader
		{
			get {return this.ViewStateAccessor.GetValue("DisplayHeader", false);}
			set {this.ViewStateAccessor.SetValue("DisplayHeader", value);}
		}

		public bool DisplaySelectedRowOperations
		{
			get
			{
				EnsureChildControls();
				return contentPanel.NonEmptyContentPanel.OperationsPanel.Visible;
			}
			set
			{
				EnsureChildControls();
				contentPanel.NonEmptyContentPanel.OperationsPanel.Visible = value;
			}
		}

		/// <summary>
		/// Turning this off hides the select-row column; SaveControlState and SaveClientState then
		/// skip its selection state, because both only ask visible columns.
		/// </summary>
		[DefaultValue(false)]
		public bool DisplaySelectRowColumn
		{
			get { return SelectRowColumn.Visible; }
			set { SelectRowColumn.Visible = value; }
		}

		/// <summary>
		/// Read by the operations panel when it builds its controls; it defaults to true, so the
		/// "on selection" title is shown unless it is turned off.
		/// </summary>
		public bool DisplaySelectedRowOperationsTitle
		{
			get { return ViewStateAccessor.GetValue("DisplaySelectedRowOperationsTitle", true); }
			set { ViewStateAccessor.SetValue("DisplaySelectedRowOperationsTitle", value); }
		}

		/// <summary>
		/// Sent to the client component as highlightCssClass, and used on the server to mark
		/// selected rows and the operations panel while a selection exists.
		/// </summary>
		[DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("highlightCssClass")]
		public string HighlightCssClass
		{
			get {return ViewStateAccessor.GetValue("HighlightCssClass", "");}
			set {ViewStateAccessor.SetValue("HighlightCssClass", value);}
		}

		/// <summary>
		/// Listed in markup as a string array through StringArrayConverter; the same array is
		/// exposed as ExtraRequiredFieldNames and limits which row fields are serialized to the
		/// client.
		/// </summary>
		[TypeConverter(typeof(StringArrayConverter))]
		public string[] FieldsSerializedToClientSide
		{
			get {return ViewStateAccessor.GetArrayValue<string>("FieldsSerializedToClientSide");}
			set {ViewStateAccessor.SetValue("FieldsSerializedToClientSide", value);}
		}

		[Localizable(true)]
		[DefaultValue("")]
		public string NotInitializedMessage
		{
			get
			{
				EnsureChildControls();
				return contentPanel.NotInitializedPanel.Label.Text;
			}
			set
			{
				EnsureChildControls();
				contentPanel.NotInitializedPanel.Label.Text = value;
			}
		}

		/// <summary>
		/// Null is rejected; an equal range leaves both the field and the change flag untouched.
		/// The initial value is PageRange(0, 0).
		/// </summary>
		public PageRange PagesToDisplay
		{
			get {return pagesToDisplay;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				if (!pagesToDisplay.Equals(value))
				{
					pagesToDisplay = value;
					WereParametersChanged = true;
				}
			}
		}

		/// <summary>
		/// The page size has no storage of its own: it is the selected item of the page-size
		/// drop-down. The getter parses that item's value. The setter raises the change flag before
		/// selecting, and when no item matches the value, the selection stays as it was.
		/// </summary>
		public int PageSize
		{
			get
			{
				EnsureChildControls();
				return contentPanel.NonEmptyContentPanel.PagingPanel.PageSize;
			}
			set
			{
				if (value == PageSize)
				{
					return;
				}
				WereParametersChanged = true;
				EnsureChildControls();
				contentPanel.NonEmptyContentPanel.PagingPanel.PageSize = value;
			}
		}

		[DefaultValue("")]
		public string ParentViewName
		{
			get {return ViewStateAccessor.GetValue("ParentViewName", "");}
			set {ViewStateAccessor.SetValue("ParentViewName", value);}
		}

		[DefaultValue(false)]
		public bool PersistData
		{
			get {return ViewStateAccessor.GetValue("PersistData", false);}
			set {ViewStateAccessor.SetValue("PersistData", value);}
		}

		/// <summary>
		/// Ensures the child tree exists so the pending panel returned is never null.
		/// </summary>
		public IGridViewPendingPanel PendingPanel
		{
			get
			{
				EnsureChildControls();
				return pendingPanel;
			}
		}

		/// <summary>
		/// Created on first access through the virtual CreateSelectedRowOperations, so subclasses
		/// can supply a derived collection.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		public GridViewSelectedRowOperationCollection SelectedRowOperations
		{
			get
			{
				if (selectedRowOperations == null)
				{
					selectedRowOperations = CreateSelectedRowOperations();
				}
				return selectedRowOperations;
			}
		}

		/// <summary>
		/// A required URL property that is pushed to the client component as serviceUrl.
		/// </summary>
		[ClientPropertyName("serviceUrl")]
		[DefaultValue("")]
		[ClientProperty]
		[RequiredProperty]
		[UrlProperty]
		public string ServiceUrl
		{
			get
			{
				return ViewStateAccessor.GetValue("ServiceUrl", "");
			}
			set
			{
				ViewStateAccessor.SetValue("ServiceUrl", value);
			}
		}

		[UrlProperty]
		[DefaultValue("")]
		[Themeable(true)]
		public string SortAscImageUrl
		{
			get {return ViewStateAccessor.GetValue("SortAscImageUrl", "");}
			set {ViewStateAccessor.SetValue("SortAscImageUrl", value);}
		}

		[DefaultValue("")]
		[Themeable(true)]
		[UrlProperty]
		public string SortDescImageUrl
		{
			get {return ViewStateAccessor.GetValue("SortDescImageUrl", "");}
			set {ViewStateAccessor.SetValue("SortDescImageUrl", value);}
		}

		/// <summary>
		/// Object.Equals handles null on either side, so going from no sort options to some, or
		/// back, counts as a change; Reset sets this to null.
		/// </summary>
		public GridSortOptions SortingOptions
		{
			get {return sortingOptions;}
			set
			{
				if (!Object.Equals(sortingOptions, value))
				{
					sortingOptions = value;
					WereParametersChanged = true;
				}
			}
		}

		[Localizable(true)]
		public string StatusTitle
		{
			get
			{
				EnsureChildControls();
				return contentPanel.NonEmptyContentPanel.StatusPanel.TitleLabel.Text;
			}
			set
			{
				EnsureChildControls();
				contentPanel.NonEmptyContentPanel.StatusPanel.TitleLabel.Text = value;
			}
		}

		[DefaultValue("")]
		public string SelectRowHeaderCellCssClass
		{
			get { return SelectRowColumn.HeaderCellCssClass; }
			set { SelectRowColumn.HeaderCellCssClass = value; }
		}

		[DefaultValue("")]
		public string SelectRowDataCellCssClass
		{
			get { return SelectRowColumn.DataCellCssClass; }
			set { SelectRowColumn.DataCellCssClass = value; }
		}

		/// <summary>
		/// Exposes the triggers of the inner UpdatePanel, which is created by EnsureChildControls,
		/// so markup can add extra triggers that refresh the grid.
		/// </summary>
		[DefaultValue(null)]
		[MergableProperty(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public UpdatePanelTriggerCollection UpdatePanelTriggers
		{
			get
			{
				EnsureChildControls();
				return updatePanel.Triggers;
			}
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// Returns the FieldsSerializedToClientSide array as a collection; both names refer to the
		/// same data.
		/// </summary>
		protected ICollection<string> ExtraRequiredFieldNames
		{
			get {return FieldsSerializedToClientSide;}
		}

		/// <summary>
		/// On a full request, or with no ScriptManager, the grid is always rendered in full, so
		/// this is true. During an async postback it is true only after Update() has been called in
		/// this request.
		/// </summary>
		protected bool MustBeUpdated
		{
			get
			{
				EnsureChildControls();
				ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
				if (scriptManager == null || !scriptManager.IsInAsyncPostBack)
				{
					return true;
				}
				return mustBeUpdated;
			}
		}

		/// <summary>
		/// Starts at -1 and round-trips to the client through SaveClientState and LoadClientState
		/// under the PendingOperationId key.
		/// </summary>
		protected int PendingOperationId
		{
			get {return pendingOperationId;}
			set {pendingOperationId = value;}
		}

		/// <summary>
		/// Created on first access by the abstract factory; InitControl is usually the first
		/// caller, and OnLoad and the data-loading handlers reuse the same instance.
		/// </summary>
		protected GridViewPresenter Presenter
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

		protected abstract GridViewPresenter CreatePresenter();

		protected int SizeLimit
		{
			get {return ViewStateAccessor.GetValue("SizeLimit", 0);}
			set {ViewStateAccessor.SetValue("SizeLimit", value);}
		}

		/// <summary>
		/// Writes are dropped unless trackParametersChanging is set, which holds from OnLoad on a
		/// postback until OnPreRender. For example, LoadControlState assigns PageSize before
		/// OnLoad, so restoring state never counts as a change, while a sort command handled after
		/// Load does.
		/// </summary>
		protected internal bool WereParametersChanged
		{
			get
			{
				return wereParametersChanged;
			}
			set
			{
				if (trackParametersChanging)
				{
					wereParametersChanged = value;
				}
			}
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Handlers are stored in the control's Events list under a static key, so instances
		/// without subscribers allocate no delegate field.
		/// </summary>
		public event CommandEventHandler CustomCommand
		{
			add {Events.AddHandler(customCommandEventKey, value);}
			remove {Events.RemoveHandler(customCommandEventKey, value);}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Lets the presenter add the grid's current view settings as URL parameters; null is
		/// rejected before the presenter sees it.
		/// </summary>
		public virtual void BuildUrlParameters(IDictionary<string, string> parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			Presenter.BuildUrlParameters(parameters);
		}
		
		/// <summary>
		/// Hides links, the selection checkboxes and the operations panel, and clears any
		/// selection, so a printed page shows only data.
		/// </summary>
		public virtual void MakeForPrintView()
		{
			EnsureChildControls();

			DoNotDisplayLinks = true;
			SelectRowColumn.ClearSelection();
			SelectRowColumn.Visible = false;
			contentPanel.NonEmptyContentPanel.OperationsPanel.Visible = false;
		}

		/// <summary>
		/// Goes through the property setters, so during a postback this counts as a parameter
		/// change whenever paging or sorting differed; it also clears the row selection.
		/// </summary>
		public virtual void Reset()
		{
			PagesToDisplay = new PageRange(0, 0);
			SortingOptions = null;
			SelectRowColumn.ClearSelection();
		}

		/// <summary>
		/// Entry point for postbacks aimed at the grid itself, built from the
		/// postBackEventReference template. The child tree is built first because the command
		/// handlers reach into child panels, and an empty argument is ignored.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			EnsureChildControls();
			if (String.IsNullOrEmpty(eventArgument))
			{
				return;
			}
		
			CommandEventArgs commandArgs = ParseCommandArguments(eventArgument);
			ProcessCommandEvent(commandArgs);
		}

		/// <summary>
		/// Sets the flag read by MustBeUpdated. During an async postback it also refreshes the
		/// conditional UpdatePanel explicitly; on a full postback everything renders anyway.
		/// </summary>
		public void Update()
		{
			mustBeUpdated = true;
			ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
			if (scriptManager != null && scriptManager.IsInAsyncPostBack)
			{
				updatePanel.Update();
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// The base collection holds only the select-row column; overrides add data columns to it.
		/// </summary>
		protected virtual GridViewColumnCollection CreateColumns()
		{
			return new GridViewColumnCollection(this) {this.SelectRowColumn};
		}

		protected virtual GridViewSelectedRowOperationCollection CreateSelectedRowOperations()
		{
			return new GridViewSelectedRowOperationCollection(this);
		}

		/// <summary>
		/// Called for any command name not found in KnownCommandHandlers, including commands with
		/// an empty name coming from RaisePostBackEvent.
		/// </summary>
		protected virtual void OnCustomCommand(CommandEventArgs args)
		{
			CommandEventHandler handler = Events[customCommandEventKey] as CommandEventHandler;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// The UpdatePanel is added first so that every other part sits inside its content template
		/// and is refreshed with it. It is conditional so it only re-renders when Update() is
		/// called or a child postback occurs. The properties container gets a fixed ID because its
		/// ClientID is handed to the client script.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.updatePanel = new UpdatePanel();
			this.updatePanel.UpdateMode = UpdatePanelUpdateMode.Conditional;
			this.updatePanel.ChildrenAsTriggers = true;
			Controls.Add(this.updatePanel);

			this.clientPropertiesContainer = new ClientPropertiesContainer(this);
			this.updatePanel.ContentTemplateContainer.Controls.Add(this.clientPropertiesContainer);
			this.clientPropertiesContainer.ID = "CPropContainer";

			this.contentPanel = new GridViewContentPanel();
			this.contentPanel.CssClass = contentPanelCssClass;
			this.updatePanel.ContentTemplateContainer.Controls.Add(this.contentPanel);

			this.pendingPanel = new GridViewPendingPanel();
			this.updatePanel.ContentTemplateContainer.Controls.Add(this.pendingPanel);
		}

		/// <summary>
		/// Consumes bubbled commands that have a name, such as the show-more LinkButton or the
		/// events raised by the child panels, and returns true so they stop here. Anything else
		/// keeps bubbling up.
		/// </summary>
		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			var commandArgs = args as CommandEventArgs;
			if (commandArgs == null || String.IsNullOrEmpty(commandArgs.CommandName))
			{
				return false;
			}

			ProcessCommandEvent(commandArgs);

			return true;
		}

		/// <summary>
		/// Registering with the ScriptManager makes the grid's own postbacks partial;
		/// RegisterRequiresControlState is needed or SaveControlState and LoadControlState would
		/// never be called.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
			if (scriptManager != null)
			{
				scriptManager.RegisterAsyncPostBackControl(this);
			}

			this.Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// The presenter loads first, then data loading is queued as an async task for the
		/// PreRenderComplete stage, after postback events have changed paging or sorting. Change
		/// tracking starts only on postbacks.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Presenter.LoadControl();

			Page.AddOnPreRenderCompleteAsync(
				new BeginEventHandler(BeginLoadingDataEventHandler),
				new EndEventHandler(EndLoadingDataEventHandler));

			if (this.Page.IsPostBack)
			{
				trackParametersChanging = true;
			}
		}

		/// <summary>
		/// Tracking stops before the base PreRender so later adjustments are not counted as user
		/// changes; then each column recomputes its own visibility.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			trackParametersChanging = false;
			base.OnPreRender(e);

			foreach(GridViewColumn column in Columns)
			{
				column.UpdateVisibility();
			}
		}

		/// <summary>
		/// Visible column names are saved only for selective columns, since the others do not take
		/// part in the column chooser. Per-column state is saved only for visible columns that
		/// return non-null, and the ColumnsState dictionary is left null when empty.
		/// </summary>
		protected override object SaveControlState()
		{
			GridViewControlState controlState = CreateControlStateContainer();
			
			controlState.PagesToDisplay = pagesToDisplay;
			controlState.PageSize = PageSize;
			controlState.SortingOptions = sortingOptions;
			var visibleColumnNames = new List<string>();
			
			foreach (var column in Columns)
			{
				if (column.Visible && column.IsSelective)
				{
					visibleColumnNames.Add(column.Name);
				}
			}
			controlState.VisibleColumnNames = visibleColumnNames.ToArray();
			
			var columnsState = new Dictionary<string, object>();
			foreach (var column in Columns)
			{
				object state = null;
				if (column.Visible)
				{
					state = column.SaveControlState();
				}
				if (state != null)
				{
					columnsState.Add(column.Name, state);
				}
			}
			if (columnsState.Count > 0)
			{
				controlState.ColumnsState = columnsState;
			}

			return controlState;
		}

		/// <summary>
		/// Runs before OnLoad, so the PageSize assignment here does not raise
		/// WereParametersChanged.
		/// </summary>
		protected override void LoadControlState(object savedState)
		{
			var controlState = (GridViewControlState)savedState;

			pagesToDisplay = controlState.PagesToDisplay;
			PageSize = controlState.PageSize;
			sortingOptions = controlState.SortingOptions;

			// Sorting with the same ordinal comparer lets BinarySearch test membership. Saved
			// ["Name", "Email"] sorts to ["Email", "Name"], so a selective column "Phone" is
			// hidden and "Email" shown; non-selective columns keep their visibility.
			Array.Sort(controlState.VisibleColumnNames, StringComparer.Ordinal);
			foreach (var column in Columns)
			{
				if (column.IsSelective)
				{
					column.Visible = Array.BinarySearch(controlState.VisibleColumnNames, column.Name, StringComparer.Ordinal) >= 0;
				}
			}

			object columnState;
			// Every column is called, with null when nothing was saved for it; the select-row
			// column relies on this call to read the checked boxes from the posted form.
			foreach (var column in Columns)
			{
				columnState = null;
				if (controlState.ColumnsState != null && controlState.ColumnsState.ContainsKey(column.Name))
				{
					columnState = controlState.ColumnsState[column.Name];
				}
				column.LoadControlState(columnState);
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>
		/// The postback reference is built with the literal "{0}" as its argument, producing a
		/// template into which a "name:argument" command string can be placed; RaisePostBackEvent
		/// then parses it.
		/// </summary>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			descriptor.AddProperty("clientPropertiesContainerId", clientPropertiesContainer.ClientID);
			descriptor.AddProperty(
				"postBackEventReference",
				Page.ClientScript.GetPostBackEventReference(this, "{0}"));
		}

		/// <summary>
		/// The presenter is configured from the configuration element before the base
		/// initialization, and its own initialization runs after it.
		/// </summary>
		protected override void InitControl()
		{
			Presenter.ConfigureControl(ConfigurationElement);

			base.InitControl();

			Presenter.InitControl();

		}

		/// <summary>
		/// The JSON object always carries PendingOperationId, and carries ColumnsState only when at
		/// least one visible column returned client state.
		/// </summary>
		protected override string SaveClientState()
		{
			var state = new Dictionary<string, object>();

			state.Add(pendingOperationIdParamName, pendingOperationId);

			var fieldStates = new Dictionary<string, object>();
			foreach (var column in Columns)
			{
				object fieldState = null;
				if (column.Visible)
				{
					fieldState = column.SaveClientState();
				}
				if (fieldState != null)
				{
					fieldStates.Add(column.Name, fieldState);
				}
			}
			if (fieldStates.Count > 0)
			{
				state.Add(columnsStateParamName, fieldStates);
			}
			
			return JavaScriptUtils.Serialize(state);
		}

		/// <summary>
		/// Both keys are optional. Each column's data is passed on only when it is present under
		/// that column's name and is non-null.
		/// </summary>
		protected override void LoadClientState(string source)
		{
			var state = JavaScriptUtils.Deserialize<Dictionary<string, object>>(source);

			if (state.ContainsKey(pendingOperationIdParamName))
			{
				pendingOperationId = (int)state[pendingOperationIdParamName];
			}

			if (state.ContainsKey(columnsStateParamName))
			{
				var columnStates = (IDictionary<string, object>)state[columnsStateParamName];
				if (columnStates != null)
				{
					object columnState;
					foreach (var column in Columns)
					{
						if (columnStates.TryGetValue(column.Name, out columnState) && columnState != null)
						{
							column.LoadClientState(columnState);
						}
					}
				}
			}
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Created on first use; the same instance is placed first in Columns by CreateColumns, so
		/// selection state and the rendered checkbox column are one object.
		/// </summary>
		private GridViewSelectRowColumn SelectRowColumn
		{
			get
			{
				if (selectRowColumn == null)
				{
					selectRowColumn = new GridViewSelectRowColumn();
				}
				return selectRowColumn;
			}
		}

		/// <summary>
		/// Built lazily once per AppDomain. If two threads race, CompareExchange keeps whichever
		/// dictionary was stored first and the other is discarded; both are identical.
		/// </summary>
		private static Dictionary<string, CommandEventHandler> KnownCommandHandlers
		{
			get
			{
				if (knownCommandHandlers == null)
				{
					var newKnownCommandHandlers =
						new Dictionary<string, CommandEventHandler>(StringComparer.Ordinal);
					newKnownCommandHandlers.Add(ChangePageCommandName, ChangePageCommandHandler);
					newKnownCommandHandlers.Add(SortCommandName, ChangeSortingCommandHandler);
					newKnownCommandHandlers.Add(UpdateCommandName, UpdateCommandHandler);
					newKnownCommandHandlers.Add(PageSizeChangeCommandName, PageSizeChangeCommandHandler);
					newKnownCommandHandlers.Add(ShowMoreCommandName, ShowMoreCommandHandler);
					newKnownCommandHandlers.Add(OperationSelectedForExecutionCommandName, OperationSelectedForExecutionCommandHandler);
					newKnownCommandHandlers.Add(RefreshCommandName, RefreshCommandHandler);
					newKnownCommandHandlers.Add(ColumnChooseCommandName, ColumnChooseCommandHandler);
					Interlocked.CompareExchange(ref knownCommandHandlers, newKnownCommandHandlers, null);
				}
				return knownCommandHandlers;
			}
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// Shared key object identifying the CustomCommand handlers in the Events list.
		/// </summary>
		private static readonly object customCommandEventKey = new object();

		/// <summary>
		/// CSS class names used by the nested panels; several hold two classes separated by a
		/// space.
		/// </summary>
		private const string contentPanelCssClass = "content";
		private const string nonEmptyContentPanelCssClass = "nonempty";
		private const string topPanelCssClass = "top clear";
		private const string statusPanelCssClass = "status";
		private const string statusTitleLabelCssClass = "title";
		private const string statusSelectObjectsPanelCssClass = "selectObject";
		private const string selectAllObjectsLinkCssClass = "select";
		private const string deselectAllObjectsLinkCssClass = "deselect";
		private const string operationsPanelCssClass = "operations menu";
		private const string operationsTitlePanelCssClass = "item title";
		private const string columnChooserCssClass = "columnChooser rollupButton rollupButtonClose";
		private const string operationPanelCssClass = "item";
		private const string tablePanelCssClass = "table";
		private const string tabelLastHeaderCellCssClass = "lastCell";
		private const string pagingPanelCssClass = "paging clear";
		private const string pageSizePanelCssClass = "pageSize";
		private const string showMorePanelCssClass = "showMore";
		private const string pageBarPanelCssClass = "pageBar";
		private const string emptyContentPanelCssClass = "empty";
		private const string notInitializedPanelCssClass = "notInit";
		private const string selectedPageCssClass = "selected";
		private const string pendingPanelCssClass = "pending";
		private const string cancelRollupButtonCssClass = "rollupButton";

		/// <summary>
		/// Key names inside the client state JSON object; SaveClientState and LoadClientState must
		/// use the same strings.
		/// </summary>
		private const string pendingOperationIdParamName = "PendingOperationId";
		private const string columnsStateParamName = "ColumnsState";

		private UpdatePanel updatePanel;
		private ClientPropertiesContainer clientPropertiesContainer;
		private GridViewContentPanel contentPanel;
		private GridViewPendingPanel pendingPanel;
		private GridViewColumnCollection columns;
		private GridViewSelectRowColumn selectRowColumn;
		/// <summary>
		/// A new grid shows page 0 only, and -1 below means there is no pending operation.
		/// </summary>
		private PageRange pagesToDisplay = new PageRange(0, 0);
		private GridSortOptions sortingOptions;
		private GridViewSelectedRowOperationCollection selectedRowOperations;
		private int pendingOperationId = -1;
		private GridViewPresenter presenter;
		private bool mustBeUpdated;
		private bool wereParametersChanged;
		private bool trackParametersChanging;
		private GridViewElement configurationElement;
		private static Dictionary<string, CommandEventHandler> knownCommandHandlers;

		#endregion

		#region Private Methods

		/// <summary>
		/// When the grid is hidden, a result already marked as synchronously completed is returned,
		/// so the page does not wait and the presenter loads nothing.
		/// </summary>
		private IAsyncResult BeginLoadingDataEventHandler(object sender, EventArgs args,
			AsyncCallback callback, object extraData)
		{
			if (!Visible)
			{
				AsyncResultNoResult newAsyncResult = new AsyncResultNoResult(callback, extraData);
				newAsyncResult.SetAsCompleted(null, true);
				return newAsyncResult;
			}
			return Presenter.BeginLoadData(callback, extraData);
		}

		/// <summary>
		/// Matches the begin handler: a hidden grid ends its placeholder result here.
		/// </summary>
		private void EndLoadingDataEventHandler(IAsyncResult asyncResult)
		{
			if (!Visible)
			{
				AsyncResultNoResult newAsyncResult = (AsyncResultNoResult)asyncResult;
				newAsyncResult.EndInvoke();
			}
			Presenter.EndLoadData(asyncResult);
		}

		/// <summary>
		/// Internal and virtual so that derived grids in this assembly can store extra fields in a
		/// subclass of the container.
		/// </summary>
		internal virtual GridViewControlState CreateControlStateContainer()
		{
			return new GridViewControlState();
		}

		/// <summary>
		/// Marked serializable because control state is persisted into the page state, and
		/// non-primitive objects there must be serializable.
		/// </summary>
		[Serializable]
		internal class GridViewControlState
		{
			private PageRange pagesToDisplay;
			private GridSortOptions sortingOptions;
			private Dictionary<string, object> columnsState;
			private string[] visibleColumnNames;
			private int pageSize;

			public PageRange PagesToDisplay
			{
				get { return pagesToDisplay; }
				set { pagesToDisplay = value; }
			}
			public int PageSize
			{
				get { return pageSize; }
				set { pageSize = value; }
			}
			public GridSortOptions SortingOptions
			{
				get { return sortingOptions; }
				set { sortingOptions = value; }
			}
			public Dictionary<string, object> ColumnsState
			{
				get { return columnsState; }
				set { columnsState = value; }
			}
			public string[] VisibleColumnNames
			{
				get { return visibleColumnNames; }
				set { visibleColumnNames = value; }
			}
		}

		/// <summary>
		/// "sort" gives ("sort", null), "changePage:" gives ("changePage", null), "changePage:2"
		/// gives ("changePage", "2"), and "a:b:c" gives ("a", "b:c"), since only the first
		/// separator splits.
		/// </summary>
		private static CommandEventArgs ParseCommandArguments(string str)
		{
			int delimiterPos = str.IndexOf(CommandDataSeparator);
			string commandName;
			string commandArg;
			if (delimiterPos < 0)
			{
				commandName = str;
				commandArg = null;
			}
			else
			{
				commandName = str.Substring(0, delimiterPos);
				if (delimiterPos < str.Length - 1)
				{
					commandArg = str.Substring(delimiterPos + 1);
				}
				else
				{
					commandArg = null;
				}
			}
			return new CommandEventArgs(commandName, commandArg);
		}

		/// <summary>
		/// Known names go to their static handler and everything else to CustomCommand; Update()
		/// runs in both cases, so any command re-renders the grid.
		/// </summary>
		private void ProcessCommandEvent(CommandEventArgs args)
		{
			CommandEventHandler commandHandler;
			if (!String.IsNullOrEmpty(args.CommandName) && KnownCommandHandlers.TryGetValue(args.CommandName, out commandHandler))
			{
				commandHandler(this, args);
			}
			else
			{
				OnCustomCommand(args);
			}

			Update();
		}

		/// <summary>
		/// Shows exactly the one requested page: "4" gives PageRange(4, 4). A missing argument or
		/// non-numeric text leaves the range unchanged.
		/// </summary>
		private static void ChangePageCommandHandler(object source, CommandEventArgs e)
		{
			GridView currentGridView = (GridView)source;
			if (e.CommandArgument == null) return;
			try
			{
				int pageIndex = Int32.Parse((string)e.CommandArgument, CultureInfo.InvariantCulture);
				currentGridView.PagesToDisplay = new PageRange(pageIndex, pageIndex);
			}
			catch (InvalidCastException)
			{
			}
			catch (FormatException)
			{
			}
		}

		/// <summary>
		/// The argument text is parsed by GridSortOptions.Parse; a FormatException leaves the
		/// current sorting as it was.
		/// </summary>
		private static void ChangeSortingCommandHandler(object source, CommandEventArgs args)
		{
			GridView currentGridView = (GridView)source;
			if (args.CommandArgument == null) return;
			try
			{
				GridSortOptions sortingOrder = GridSortOptions.Parse((string) args.CommandArgument);
				currentGridView.SortingOptions = sortingOrder;
			}
			catch (FormatException)
			{
			}
		}

		/// <summary>
		/// Only tells the master page not to refresh its info panel automatically; the grid refresh
		/// itself comes from Update() in ProcessCommandEvent.
		/// </summary>
		private static void UpdateCommandHandler(object source, CommandEventArgs args)
		{
			GridView currentGridView = (GridView)source;
			BaseMasterPage currentMaster = currentGridView.Page.Master as BaseMasterPage;
			if (currentMaster != null)
			{
				currentMaster.DoNotAutoUpdateInfoPanel = true;
			}
		}

		/// <summary>
		/// The newly selected size is already in the drop-down from the posted data, so the grid
		/// returns to the first page and the presenter persists the size.
		/// </summary>
		private static void PageSizeChangeCommandHandler(object source, CommandEventArgs e)
		{
			GridView currentGridView = (GridView)source;
			currentGridView.PagesToDisplay = new PageRange(0, 0);
			currentGridView.Presenter.SavePageSize();
		}

		/// <summary>
		/// Keeps the first page and adds one more, so PageRange(2, 3) becomes PageRange(2, 4).
		/// </summary>
		private static void ShowMoreCommandHandler(object source, CommandEventArgs e)
		{
			GridView currentGridView = (GridView)source;
			currentGridView.PagesToDisplay = new PageRange(currentGridView.PagesToDisplay.FirstPageIndex,
				currentGridView.PagesToDisplay.LastPageIndex + 1);
		}

		/// <summary>
		/// Reads which chooser checkboxes were posted as checked, applies that to the selective
		/// columns, and has the presenter persist the choice.
		/// </summary>
		private static void ColumnChooseCommandHandler(object source, CommandEventArgs e)
		{
			GridView gridView = (GridView) source;
			IList<string> visibleColumnsNames = gridView.contentPanel.NonEmptyContentPanel.ColumnChooser.GetVisibleColumnsNames();
			gridView.Columns.SetSelectableColumnsVisiblity(visibleColumnsNames);
			gridView.Presenter.SaveColumnsVisibility();
		}

		private static void OperationSelectedForExecutionCommandHandler(object source, CommandEventArgs e)
		{
			// Just induce the post-back
		}

		/// <summary>
		/// Clearing the selection on refresh means checked rows from before the refresh are not
		/// kept.
		/// </summary>
		private static void RefreshCommandHandler(object source, CommandEventArgs e)
		{
			GridView gridView = (GridView)source;
			gridView.SelectRowColumn.ClearSelection();
		}

		/// <summary>
		/// Tracks row selection across pages. In SelectedRowKeys, true marks a selected key whose
		/// row is rendered on the current page, and false marks a selected key that is not
		/// displayed. AllRowsSelected overrides the individual keys.
		/// </summary>
		private class GridViewSelectRowColumn : GridViewColumn, IGridViewSelectRowColumn
		{
			#region Constructors

			/// <summary>
			/// Not selective, so it never appears in the column chooser; its weight of 1 feeds the
			/// width split in InsertCellWidthInFirstRow.
			/// </summary>
			public GridViewSelectRowColumn()
			{
				IsSelective = false;
				Visible = true;
				Name = "SelectRow";
				WidthWeight = 1;
			}

			#endregion

			#region Public Members

			public bool AllRowsSelected
			{
				get { return allRowsSelected; }
			}

			/// <summary>
			/// Keys are compared ordinally, so keys differing only in case are treated as different
			/// rows.
			/// </summary>
			public Dictionary<string, bool> SelectedRowKeys
			{
				get
				{
					if (selectedRowKeys == null)
					{
						selectedRowKeys = new Dictionary<string, bool>(ComparerForKeys);
					}
					return selectedRowKeys;
				}
			}

			public void ClearSelection()
			{
				SelectedRowKeys.Clear();
				allRowsSelected = false;
			}

			#endregion

			#region IGridViewSelectRowColumn Members

			ICollection<string> IGridViewSelectRowColumn.SelectedRowKeys
			{
				get { return SelectedRowKeys.Keys; }
			}

			#endregion

			#region GridViewColumn overrides

			protected override string ScriptTypeName
			{
				get { return "Daldalio.Adaxes.SelectRowColumn"; }
			}

			/// <summary>
			/// The header checkbox only mirrors AllRowsSelected at render time.
			/// </summary>
			public override void PopulateHeaderCell(TableHeaderCell cell)
			{
				if (cell == null)
				{
					throw new ArgumentNullException("cell");
				}

				CheckBox checkBox = new CheckBox();
				checkBox.Checked = AllRowsSelected;
				cell.Controls.Add(checkBox);
			}

			/// <summary>
			/// All row checkboxes share the name CheckBoxName, so the form posts every checked key
			/// under one name. A rendered key that is already known is flagged true, meaning it is
			/// displayed.
			/// </summary>
			public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
			{
				if (cell == null)
				{
					throw new ArgumentNullException("cell");
				}
				if (dataItem == null)
				{
					throw new ArgumentNullException("dataItem");
				}

				bool isSelected = false;
				if (AllRowsSelected)
				{
					isSelected = true;
				}
				else if (SelectedRowKeys.ContainsKey(dataItem.Key))
				{
					isSelected = true;
					SelectedRowKeys[dataItem.Key] = true;
				}

				LiteralControl checkBox = new LiteralControl(String.Format(
					CultureInfo.InvariantCulture,
					"<input type=\"checkbox\" name=\"{0}\" value=\"{1}\" {2}>",
					HttpUtility.HtmlAttributeEncode(CheckBoxName),
					HttpUtility.HtmlAttributeEncode(dataItem.Key),
					isSelected ? "checked" : String.Empty));
				cell.Controls.Add(checkBox);

				if (isSelected)
				{
					// PopulateDataRow adds the cell to its row before calling this, so Parent is
					// the row here.
					TableRow row = (TableRow)cell.Parent;
					if (row != null && !String.IsNullOrEmpty(ParentGridView.HighlightCssClass))
					{
						row.CssClass = HtmlUtils.AddCssClass(row.CssClass, ParentGridView.HighlightCssClass);
					}
				}
			}

			protected override IList<string> GetRequiredFieldNames()
			{
				return requiredFieldNames;
			}

			/// <summary>
			/// Expects an array of [allRowsSelected, notDisplayedSelectedRowCount]. A count of 0
			/// means no selection lies outside the displayed rows, so the off-page keys from
			/// control state are to be skipped.
			/// </summary>
			public override void LoadClientState(object clientState)
			{
				IList state = clientState as IList;
				if (state == null)
				{
					return;
				}

				allRowsSelected = (bool)state[0];
				int notDisplayedSelectedRowCount = (int)state[1];
				if (notDisplayedSelectedRowCount == 0)
				{
					lastKnownSelectedObjectKeysMustBeIgnored = true;
				}
			}

			/// <summary>
			/// On a first render, or whenever the grid is being re-rendered, each flag is reset to
			/// false and set true only for rows present in the data table. Keys {A, B, C} with rows
			/// A and D displayed give A true and B, C false, so the count sent is 2.
			/// </summary>
			public override object SaveClientState()
			{
				if (!ParentGridView.Page.IsPostBack || ParentGridView.MustBeUpdated)
				{
					string[] keys = new string[SelectedRowKeys.Keys.Count];
					SelectedRowKeys.Keys.CopyTo(keys, 0);
					foreach (string key in keys)
					{
						SelectedRowKeys[key] = false;
					}

					foreach (TableRow row in ParentGridView.contentPanel.NonEmptyContentPanel.DataTable.Rows)
					{
						GridDataRow dataRow = row as GridDataRow;
						if (dataRow != null && SelectedRowKeys.ContainsKey(dataRow.DataItem.Key))
						{
							SelectedRowKeys[dataRow.DataItem.Key] = true;
						}
					}
				}

				int notDisplayedSelectedRowCount = 0;
				foreach (KeyValuePair<string, bool> pair in SelectedRowKeys)
				{
					if (!pair.Value)
					{
						notDisplayedSelectedRowCount++;
					}
				}
				return new object[] {allRowsSelected, notDisplayedSelectedRowCount};
			}

			/// <summary>
			/// In all-rows mode the individual keys are dropped. Otherwise the posted checked boxes
			/// become displayed selections, and earlier off-page keys (value false) are restored.
			/// An earlier displayed key (true) that was unchecked is not posted and not restored,
			/// so unchecking it removes it.
			/// </summary>
			public override void LoadControlState(object controlState)
			{
				if (AllRowsSelected)
				{
					SelectedRowKeys.Clear();
					return;
				}

				string[] checkedKeys = ParentGridView.Context.Request.Form.GetValues(CheckBoxName);
				if (checkedKeys != null)
				{
					foreach (string key in checkedKeys)
					{
						if (!SelectedRowKeys.ContainsKey(key))
						{
							SelectedRowKeys.Add(key, true);
						}
					}
				}

				if (!lastKnownSelectedObjectKeysMustBeIgnored && controlState != null)
				{
					var lastKnownSelectedRowKeys = (Dictionary<string, bool>)controlState;
					foreach (KeyValuePair<string, bool> pair in lastKnownSelectedRowKeys)
					{
						if (!pair.Value && !SelectedRowKeys.ContainsKey(pair.Key))
						{
							SelectedRowKeys.Add(pair.Key, false);
						}
					}
				}
			}

			/// <summary>
			/// Returns null when nothing or everything is selected; otherwise it returns the
			/// dictionary with its displayed and off-page flags.
			/// </summary>
			public override object SaveControlState()
			{
				if (selectedRowKeys == null || selectedRowKeys.Count == 0 || AllRowsSelected)
				{
					return null;
				}
				return selectedRowKeys;
			}

			#endregion

			#region Private Members

			/// <summary>
			/// Derived from the grid's UniqueID, so several grids on one page post their selections
			/// under distinct names.
			/// </summary>
			private string CheckBoxName
			{
				get { return ParentGridView.UniqueID + "$SObjs"; }
			}

			private static StringComparer ComparerForKeys
			{
				get { return StringComparer.Ordinal; }
			}

			private static readonly string[] requiredFieldNames = new string[0];

			private bool allRowsSelected;
			private bool lastKnownSelectedObjectKeysMustBeIgnored;
			private Dictionary<string, bool> selectedRowKeys;

			#endregion
		}

		/// <summary>
		/// Holds the view shown when there is data: a top area with status and operations, a table
		/// area with the column chooser and data table, and the paging area.
		/// </summary>
		private class GridViewNonEmptyContentPanel : GridViewChildPanel, IGridViewNonEmptyContentPanel
		{
			#region Public Members

			public GridViewStatusPanel StatusPanel
			{
				get
				{
					EnsureChildControls();
					return statusPanel;
				}
			}

			public GridViewSelectedRowOperationsPanel OperationsPanel
			{
				get
				{
					EnsureChildControls();
					return operationsPanel;
				}
			}

			public GridViewColumnChooser ColumnChooser
			{
				get
				{
					EnsureChildControls();
					return columnChooser;
				}
			}

			public Table DataTable
			{
				get
				{
					EnsureChildControls();
					return dataTable;
				}
			}

			public GridViewPagingPanel PagingPanel
			{
				get
				{
					EnsureChildControls();
					return pagingPanel;
				}
			}

			#endregion

			#region IGridViewNonEmptyContentPanel Members


			IGridViewPagingPanel IGridViewNonEmptyContentPanel.PagingPanel
			{
				get { return PagingPanel; }
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Returns one entry per table row in order; the header row, and any other non-data
			/// row, yields null so indexes stay aligned with the rows.
			/// </summary>
			public GridViewRowDataItem[] GetRowDataItems()
			{
				EnsureChildControls();
				
				var dataItems = new GridViewRowDataItem[dataTable.Rows.Count];
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					TableRow row = dataTable.Rows[i];
					GridDataRow dataRow = row as GridDataRow;
					if (dataRow == null)
					{
						dataItems[i] = null;
					}
					else
					{
						dataItems[i] = dataRow.DataItem;
					}
				}
				return dataItems;
			}

			/// <summary>
			/// Rebuilds the table from scratch: an optional header row with the chooser, one row
			/// per data item using only the visible columns, and finally width percentages on the
			/// first row.
			/// </summary>
			public void BindDataRows(IEnumerable<GridViewRowDataItem> dataSource)
			{
				if (dataSource == null)
				{
					throw new ArgumentNullException("dataSource");
				}

				EnsureChildControls();
				GridView parentGridView = FindParentGridView();
				dataTable.Rows.Clear();

				IList<GridViewColumn> visibleColumns = parentGridView.Columns.GetVisibleColumns();

				if (parentGridView.DisplayHeader)
				{
					columnChooser.Visible = true;
					columnChooser.DataBind();
					TableHeaderRow headerRow = new TableHeaderRow();
					PopulateHeaderRow(headerRow, visibleColumns);
					dataTable.Rows.Add(headerRow);
				}
				else
				{
					columnChooser.Visible = false;
				}

				int rowIndex = 0;
				foreach (GridViewRowDataItem dataItem in dataSource)
				{
					GridDataRow row = new GridDataRow(dataItem);
					// rowIndex counts data rows only, so the first data row gets DataRowCssClass
					// whether or not a header row exists.
					row.CssClass = GetDataRowCssClass(rowIndex++,
						parentGridView.DataRowCssClass, parentGridView.DataRowAltCssClass);
					dataTable.Rows.Add(row);
					PopulateDataRow(row, visibleColumns);
				}

				InsertCellWidthInFirstRow(visibleColumns);
			}

			#endregion

			#region Protected Members

			/// <summary>
			/// Starts hidden on the client. This panel and the others that override
			/// VisibleForGridViewChildPanel map IGridViewChildPanel.Visible onto ClientVisible
			/// instead of the server-side Visible.
			/// </summary>
			protected override void CreateChildControls()
			{
				CssClass = nonEmptyContentPanelCssClass;
				this.ClientVisible = false;

				CreateTopPanel();
				CreateTablePanel();
				CreatePagingPanel();
			}

			protected override bool VisibleForGridViewChildPanel
			{
				get { return ClientVisible; }
				set { ClientVisible = value; }
			}

			#endregion

			#region Private Methods

			private void CreateTopPanel()
			{
				this.topPanel = new PanelWithoutID();
				this.topPanel.CssClass = topPanelCssClass;
				Controls.Add(this.topPanel);

				this.statusPanel = new GridViewStatusPanel();
				this.topPanel.Controls.Add(this.statusPanel);

				this.operationsPanel = new GridViewSelectedRowOperationsPanel();
				this.topPanel.Controls.Add(this.operationsPanel);
			}

			private void CreateTablePanel()
			{
				this.tablePanel = new PanelWithoutID();
				this.tablePanel.CssClass = tablePanelCssClass;
				Controls.Add(this.tablePanel);

				this.columnChooser = new GridViewColumnChooser();
				this.columnChooser.ParentGrid = FindParentGridView();
				this.columnChooser.ID = "Chooser";
				this.columnChooser.ColumnChoose += this.ColumnChooser_ColumnChoose;
				this.columnChooser.CssClass = columnChooserCssClass;
				this.tablePanel.Controls.Add(this.columnChooser);

				this.dataTable = new Table();
				this.tablePanel.Controls.Add(this.dataTable);
				
			}

			private void CreatePagingPanel()
			{
				this.pagingPanel = new GridViewPagingPanel();
				Controls.Add(this.pagingPanel);
			}

			/// <summary>
			/// Only the last header cell gets the extra class: an empty class becomes "lastCell",
			/// and "sortable" becomes "sortable lastCell".
			/// </summary>
			private static void PopulateHeaderRow(TableHeaderRow headerRow, IList<GridViewColumn> visibleColumns)
			{
				for (int columnIndex = 0; columnIndex < visibleColumns.Count; columnIndex++)
				{
					GridViewColumn column = visibleColumns[columnIndex];

					TableHeaderCell cell = new TableHeaderCell();
					headerRow.Cells.Add(cell);
					cell.CssClass = column.HeaderCellCssClass;
					column.PopulateHeaderCell(cell);

					if (columnIndex == visibleColumns.Count - 1)
					{
						if (String.IsNullOrEmpty(cell.CssClass))
						{
							cell.CssClass = tabelLastHeaderCellCssClass;
						}
						else
						{
							cell.CssClass = cell.CssClass + " " + tabelLastHeaderCellCssClass;
						}
					}
				}
			}

			/// <summary>
			/// Each cell is added to the row before the column fills it, so columns can reach the
			/// row through cell.Parent.
			/// </summary>
			private static void PopulateDataRow(GridDataRow dataRow, IList<GridViewColumn> visibleColumns)
			{
				foreach (GridViewColumn column in visibleColumns)
				{
					var cell = new TableCell();
					dataRow.Cells.Add(cell);
					cell.CssClass = column.DataCellCssClass;
					column.PopulateCell(cell, dataRow.DataItem);
				}
			}

			/// <summary>
			/// Index 0 returns the main class; index 1 returns the alternate class when it is
			/// non-empty, and the main class otherwise.
			/// </summary>
			private static string GetDataRowCssClass(int rowIndex, string dataRowCssClass, string dataRowAltCssClass)
			{
				if (rowIndex % 2 == 0)
				{
					return dataRowCssClass;
				}
				
				if (!String.IsNullOrEmpty(dataRowAltCssClass))
				{
					return dataRowAltCssClass;
				}
				
				return dataRowCssClass;
			}

			/// <summary>
			/// Widths are integer percentages of the total weight, truncated. Weights 1, 3 and 4
			/// give 12%, 37% and 50%. The first row is the header row when there is one, and
			/// otherwise the first data row; both have one cell per visible column.
			/// </summary>
			private void InsertCellWidthInFirstRow(IList<GridViewColumn> visibleColumns)
			{
				if (dataTable.Rows.Count == 0)
				{
					return;
				}

				int totalWeight = 0;
				foreach (GridViewColumn column in visibleColumns)
				{
					totalWeight += column.WidthWeight;
				}
				if (totalWeight == 0)
				{
					return;
				}

				var firstRow = dataTable.Rows[0];
				for (int i = 0; i < visibleColumns.Count; i++)
				{
					GridViewColumn column = visibleColumns[i];
					TableCell cell = firstRow.Cells[i];
					cell.Width = new Unit((int)((double)column.WidthWeight * 100 / totalWeight), UnitType.Percentage);
				}
			}

			/// <summary>
			/// Turns the chooser's event into a columnChoose command that bubbles up to
			/// GridView.OnBubbleEvent.
			/// </summary>
			private void ColumnChooser_ColumnChoose(object sender, EventArgs e)
			{
				CommandEventArgs args = new CommandEventArgs(ColumnChooseCommandName, null);
				RaiseBubbleEvent(sender, args);
			}

			private Panel topPanel;
			private GridViewStatusPanel statusPanel;
			private GridViewSelectedRowOperationsPanel operationsPanel;
			private Panel tablePanel;
			private GridViewColumnChooser columnChooser;
			private Table dataTable;
			private GridViewPagingPanel pagingPanel;

			#endregion
		}

		/// <summary>
		/// Shown when there is no data: a message paragraph plus a refresh link, whose click
		/// bubbles a refresh command that clears the selection.
		/// </summary>
		private class GridViewEmptyContentPanel : GridViewChildPanel
		{
			#region Public Members

			public Label MessageLabel
			{
				get
				{
					EnsureChildControls();
					return messageLabel;
				}
			}

			#endregion

			#region Protected Methods

			protected override void CreateChildControls()
			{
				CssClass = emptyContentPanelCssClass;

				this.ClientVisible = false;

				Controls.Add(new LiteralControl("<p>"));

				this.messageLabel = new Label();
				Controls.Add(this.messageLabel);

				Controls.Add(new LiteralControl("</p>"));

				this.refreshLink = new LinkButton();
				Controls.Add(this.refreshLink);
				this.refreshLink.Text = Strings.Refresh;
				this.refreshLink.Click += this.RefreshLink_Click;
			}

			protected override bool VisibleForGridViewChildPanel
			{
				get { return ClientVisible; }
				set { ClientVisible = value; }
			}

			#endregion

			#region Private Methods

			private void RefreshLink_Click(object sender, EventArgs e)
			{
				CommandEventArgs args = new CommandEventArgs(RefreshCommandName, null);
				RaiseBubbleEvent(sender, args);
			}

			#endregion

			#region Private Fields

			private Label messageLabel;
			private LinkButton refreshLink;

			#endregion
		}

		/// <summary>
		/// Keeps the base visibility mapping, so hiding it through IGridViewChildPanel removes it
		/// from the server render.
		/// </summary>
		private class GridViewNotInitializedPanel : GridViewChildPanel
		{
			#region Public Members

			public Label Label
			{
				get
				{
					EnsureChildControls();
					return label;
				}
			}

			#endregion

			#region Protected Methods

			protected override void CreateChildControls()
			{
				CssClass = notInitializedPanelCssClass;

				this.label = new Label();
				Controls.Add(this.label);
			}

			#endregion

			#region Private Fields

			private Label label;

			#endregion
		}

		/// <summary>
		/// Holds the three alternative views; the presenter chooses among them through the
		/// IGridViewContentPanel interface.
		/// </summary>
		private class GridViewContentPanel : GridViewChildPanel, IGridViewContentPanel
		{
			#region Public Members

			public GridViewEmptyContentPanel EmptyContentPanel
			{
				get
				{
					EnsureChildControls();
					return emptyContentPanel;
				}
			}

			public GridViewNonEmptyContentPanel NonEmptyContentPanel
			{
				get
				{
					EnsureChildControls();
					return nonEmptyContentPanel;
				}
			}

			public GridViewNotInitializedPanel NotInitializedPanel
			{
				get
				{
					EnsureChildControls();
					return notInitializedPanel;
				}
			}

			#endregion

			#region IGridViewContentPanel Members

			IGridViewChildPanel IGridViewContentPanel.EmptyContentPanel
			{
				get { return EmptyContentPanel; }
			}

			IGridViewNonEmptyContentPanel IGridViewContentPanel.NonEmptyContentPanel
			{
				get { return NonEmptyContentPanel; }
			}

			IGridViewChildPanel IGridViewContentPanel.NotInitializedPanel
			{
				get { return NotInitializedPanel; }
			}
			#endregion

			#region Protected Methods

			protected override void CreateChildControls()
			{
				this.emptyContentPanel = new GridViewEmptyContentPanel();
				this.Controls.Add(this.emptyContentPanel);

				this.nonEmptyContentPanel = new GridViewNonEmptyContentPanel();
				this.Controls.Add(this.nonEmptyContentPanel);

				this.notInitializedPanel = new GridViewNotInitializedPanel();
				this.Controls.Add(this.notInitializedPanel);
			}

			protected override bool VisibleForGridViewChildPanel
			{
				get { return ClientVisible; }
				set { ClientVisible = value; }
			}

			#endregion

			#region Private Fields

			private GridViewEmptyContentPanel emptyContentPanel;
			private GridViewNonEmptyContentPanel nonEmptyContentPanel;
			private GridViewNotInitializedPanel notInitializedPanel;

			#endregion
		}

		/// <summary>
		/// Presents the page-size drop-down as an IList&lt;int&gt;: each item's value is the size
		/// in invariant format, and its text is the same number formatted for the current culture.
		/// Replacing an item through the indexer is not supported.
		/// </summary>
		private class GridViewPossiblePageSizeList : IList<int>
		{
			#region Public Constructors

			public GridViewPossiblePageSizeList(DropDownList dropDownList)
			{
				this.dropDownList = dropDownList;
			}

			#endregion

			#region Private Fields

			private DropDownList dropDownList;

			#endregion

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			#region IEnumerable<int> Members

			public IEnumerator<int> GetEnumerator()
			{
				foreach (ListItem listItem in dropDownList.Items)
				{
					yield return GetItemPageSize(listItem);
				}
			}

			#endregion

			#region ICollection<int> Members

			public void Add(int item)
			{
				dropDownList.Items.Add(CreateListItemForPageSize(item));
			}

			public void Clear()
			{
				dropDownList.Items.Clear();
			}

			public bool Contains(int item)
			{
				foreach (ListItem listItem in dropDownList.Items)
				{
					if (item == GetItemPageSize(listItem))
					{
						return true;
					}
				}
				return false;
			}

			public void CopyTo(int[] array, int arrayIndex)
			{
				List<int> temp = new List<int>(dropDownList.Items.Count);
				foreach (ListItem listItem in dropDownList.Items)
				{
					temp.Add(GetItemPageSize(listItem));
				}
				temp.CopyTo(array, arrayIndex);
			}

			public bool Remove(int item)
			{
				for (int i = 0; i < dropDownList.Items.Count; i++)
				{
					ListItem listItem = dropDownList.Items[i];
					if (item == GetItemPageSize(listItem))
					{
						dropDownList.Items.RemoveAt(i);
						return true;
					}
				}
				return false;
			}

			public int Count
			{
				get { return dropDownList.Items.Count; }
			}

			public bool IsReadOnly
			{
				get { return false; }
			}

			#endregion

			#region IList<int> Members

			public int IndexOf(int item)
			{
				for (int i = 0; i < dropDownList.Items.Count; i++)
				{
					ListItem listItem = dropDownList.Items[i];
					if (item == GetItemPageSize(listItem))
					{
						return i;
					}
				}
				return -1;
			}

			public void Insert(int index, int item)
			{
				dropDownList.Items.Insert(index, CreateListItemForPageSize(item));
			}

			public void RemoveAt(int index)
			{
				dropDownList.Items.RemoveAt(index);
			}

			public int this[int index]
			{
				get { return GetItemPageSize(dropDownList.Items[index]); }
				set { throw new NotSupportedException(); }
			}

			#endregion

			#region Public Members

			/// <summary>
			/// Reads the item at the drop-down's SelectedIndex; the setter selects the first item
			/// whose size equals the value, and does nothing when none does.
			/// </summary>
			public int SelectedPageSize
			{
				get
				{
					ListItem selectedPageSizeItem = dropDownList.Items[dropDownList.SelectedIndex];
					return GetItemPageSize(selectedPageSizeItem);
				}
				set
				{
					for (int i = 0; i < dropDownList.Items.Count; i++)
					{
						ListItem item = dropDownList.Items[i];
						int itemPageSize = GetItemPageSize(item);
						if (itemPageSize == value)
						{
							dropDownList.SelectedIndex = i;
							return;
						}
					}
				}
			}

			#endregion

			#region Private Methods

			private static int GetItemPageSize(ListItem item)
			{
				return Int32.Parse(item.Value, CultureInfo.InvariantCulture);
			}

			/// <summary>
			/// The value uses the invariant culture so GetItemPageSize can always parse it back;
			/// only the visible text depends on the user's culture.
			/// </summary>
			private static ListItem CreateListItemForPageSize(int pageSize)
			{
				return new ListItem(pageSize.ToString(CultureInfo.CurrentCulture), 
					pageSize.ToString(CultureInfo.InvariantCulture));
			}

			#endregion
		}

		/// <summary>
		/// Lays out an outer table with two cells: the page-size drop-down on the left, and a
		/// right-aligned inner table holding the show-more link and the page bar.
		/// </summary>
		private class GridViewPagingPanel : GridViewChildPanel, IGridViewPagingPanel
		{
			#region Public Members

			public GridViewPageBarPanel PageBarPanel
			{
				get
				{
					EnsureChildControls();
					return pageBarPanel;
				}
			}

			public int PageSize
			{
				
				get
				{
					return this.PossiblePageSizes.SelectedPageSize;
				}
				set
				{
					this.PossiblePageSizes.SelectedPageSize = value;
				}
			}


			#endregion

			#region IGridViewPagingPanel Members

			IGridViewPageBarPanel IGridViewPagingPanel.PageBarPanel
			{
				get { return PageBarPanel; }
			}

			IList<int> IGridViewPagingPanel.PossiblePageSizes
			{
				get { return PossiblePageSizes; }
			}

			IGridViewChildPanel IGridViewPagingPanel.ShowMorePanel
			{
				get { return ShowMorePanel; }
			}

			#endregion

			#region Protected Methods

			protected override void CreateChildControls()
			{
				CssClass = pagingPanelCssClass;

				var table = new Table();
				Controls.Add(table);

				TableRow row = new TableRow();
				table.Rows.Add(row);

				TableCell cell = new TableCell();
				row.Cells.Add(cell);

				this.pageSizePanel = new PanelWithoutID();
				this.pageSizePanel.CssClass = pageSizePanelCssClass;
				cell.Controls.Add(this.pageSizePanel);

				this.pageSizePanel.Controls.Add(new LiteralControl(
					"<dl class=\"clear\"><dt>" + CommonStrings.PageSize + "</dt><dd>"));
				
				// AutoPostBack makes a size change post back at once, and its handler bubbles
				// pageSizeChange up to the grid.
				this.pageSizeDropDownList = new DropDownList();
				this.pageSizeDropDownList.ID = "PageSize";
				this.pageSizePanel.Controls.Add(this.pageSizeDropDownList);
				this.pageSizeDropDownList.AutoPostBack = true;
				this.pageSizeDropDownList.SelectedIndexChanged += this.PageSizeDropDownList_SelectedIndexChanged;
				
				this.pageSizePanel.Controls.Add(new LiteralControl("</dd></dl>"));

				TableCell cell2 = new TableCell();
				row.Cells.Add(cell2);

				Table innerTable = new Table();
				cell2.Controls.Add(innerTable);
				innerTable.HorizontalAlign = HorizontalAlign.Right;

				TableRow innerRow = new TableRow();
				innerTable.Rows.Add(innerRow);

				TableCell innerCell = new TableCell();
				innerRow.Cells.Add(innerCell);

				this.showMorePanel = new GridViewChildPanel();
				this.showMorePanel.CssClass = showMorePanelCssClass;
				innerCell.Controls.Add(this.showMorePanel);
				LinkButton showMoreLink = new LinkButton();
				showMoreLink.Text = CommonStrings.ShowMore;
				// The LinkButton bubbles its CommandEventArgs when clicked, so the grid's
				// OnBubbleEvent dispatches the showMore command without any extra handler here.
				showMoreLink.CommandName = ShowMoreCommandName;
				showMorePanel.Controls.Add(showMoreLink);

				TableCell innerCell2 = new TableCell();
				innerRow.Cells.Add(innerCell2);

				pageBarPanel = new GridViewPageBarPanel();
				pageBarPanel.CssClass = pageBarPanelCssClass;
				innerCell2.Controls.Add(pageBarPanel);
			}

			#endregion

			#region Private Fields

			private Panel pageSizePanel;
			private DropDownList pageSizeDropDownList;
			private GridViewChildPanel showMorePanel;
			private GridViewPageBarPanel pageBarPanel;
			private GridViewPossiblePageSizeList possiblePageSizes;

			#endregion

			#region Private Members

			/// <summary>
			/// Built lazily after the child controls, so it always wraps the drop-down created in
			/// CreateChildControls.
			/// </summary>
			private GridViewPossiblePageSizeList PossiblePageSizes
			{
				get
				{
					EnsureChildControls();
					if (possiblePageSizes == null)
					{
						possiblePageSizes = new GridViewPossiblePageSizeList(this.pageSizeDropDownList);
					}
					return possiblePageSizes; 
				}
			}

			private GridViewChildPanel ShowMorePanel
			{
				get
				{
					EnsureChildControls();
					return showMorePanel;
				}
			}

			private void PageSizeDropDownList_SelectedIndexChanged(object sender, EventArgs e)
			{
				CommandEventArgs args = new CommandEventArgs(PageSizeChangeCommandName, null);
				RaiseBubbleEvent(sender, args);
			}

			#endregion
		}

		private class GridViewPageBarPanel : GridViewChildPanel, IGridViewPageBarPanel
		{
			#region Public Methods

			/// <summary>
			/// Items with a page index become links whose rel attribute carries that index and
			/// whose href does nothing by itself; items without one become plain labels.
			/// </summary>
			public void BindDataItems(IList<PageBarDataItem> dataSource)
			{
				if (dataSource == null)
				{
					throw new ArgumentNullException("dataSource");
				}

				EnsureChildControls();

				GridView parentGridView = FindParentGridView();

				foreach (PageBarDataItem dataItem in dataSource)
				{
					if (dataItem.PageIndex.HasValue)
					{
						HyperLink link = new HyperLink();
						link.Attributes.Add("rel", dataItem.PageIndex.Value.ToString(
							CultureInfo.InvariantCulture));
						link.Text = dataItem.Text;
						link.NavigateUrl = "javascript:{}";
						// A page counts as selected when it falls anywhere inside PagesToDisplay,
						// so after show-more several links are marked at once.
						if (dataItem.PageIndex >= parentGridView.PagesToDisplay.FirstPageIndex
							&& dataItem.PageIndex <= parentGridView.PagesToDisplay.LastPageIndex)
						{
							link.CssClass = selectedPageCssClass;
						}
						if (dataItem.PageIndex < 9)
						{
							link.CssClass = HtmlUtils.AddCssClass(link.CssClass, "thin");
						}
						Controls.Add(link);
					}
					else
					{
						Label label = new Label();
						label.Text = dataItem.Text;
						Controls.Add(label);
					}
				}
			}

			#endregion
		}

		private class GridViewPendingPanel : GridViewChildPanel, IGridViewPendingPanel
		{
			#region Public Methods and Properties

			/// <summary>
			/// Copies the pending operation's message onto the cancel button's status text.
			/// </summary>
			public void BindPendingOperationStatus(PendingOperationStatus status)
			{
				CancelRollupBtn.StatusText = status.Message;
			}
			
			public CancelRollupButton CancelRollupBtn
			{
				get
				{
					EnsureChildControls();
					return cancelRollupBtn;
				}
			}

			#endregion

			#region Protected Methods

			/// <summary>
			/// Starts hidden on the client; the cancel button gets a fixed ID because its ClientID
			/// is passed to the client script.
			/// </summary>
			protected override void CreateChildControls()
			{
				CssClass = pendingPanelCssClass;

				ClientVisible = false;

				Table table = new Table();
				this.Controls.Add(table);

				TableRow row = new TableRow();
				table.Rows.Add(row);

				TableCell cell = new TableCell();
				row.Cells.Add(cell);

				this.cancelRollupBtn = new CancelRollupButton();
				cell.Controls.Add(this.cancelRollupBtn);
				this.cancelRollupBtn.ID = "CBtn";
				this.cancelRollupBtn.CssClass = cancelRollupButtonCssClass;
			}

			protected override bool VisibleForGridViewChildPanel
			{
				get { return ClientVisible; }
				set { ClientVisible = value; }
			}

			#endregion

			private CancelRollupButton cancelRollupBtn;
		}

		/// <summary>
		/// Sits inside the UpdatePanel's content template, so its descriptor is built with the
		/// current columns, operations and rows whenever that region is rendered.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.ClientPropertiesContainer")]
		private class ClientPropertiesContainer : ScriptComponentBase
		{
			public ClientPropertiesContainer(GridView gridView)
			{
				this.gridView = gridView;
			}

			protected override void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
			{
				if (descriptor == null)
				{
					throw new ArgumentNullException("descriptor");
				}
				base.BuildScriptDescriptor(descriptor);

				// The cancel button ID is sent only while that button is visible.
				if (gridView.pendingPanel.CancelRollupBtn.Visible)
				{
					descriptor.AddProperty("cancelRollupButtonId", gridView.pendingPanel.CancelRollupBtn.ClientID);
				}

				descriptor.AddProperty("columnDescriptors", CreateVisibleColumnsScriptDescriptors());

				if (gridView.contentPanel.NonEmptyContentPanel.OperationsPanel.Visible)
				{
					descriptor.AddProperty("operationDescriptors", this.CreateGridOperationDescriptors());
				}

				// The rows are serialized to a JSON string through a converter restricted to
				// FieldsSerializedToClientSide; the header row is included as a null entry.
				GridViewRowDataItem[] dataItems = gridView.contentPanel.NonEmptyContentPanel.GetRowDataItems();
				GridViewRowDataItemScriptConverter converter =
					new GridViewRowDataItemScriptConverter(gridView.FieldsSerializedToClientSide);
				JavaScriptConverter[] converters = new JavaScriptConverter[] {converter};
				string rowData = JavaScriptUtils.Serialize(dataItems, null, converters);
				descriptor.AddProperty("rowDataItems", rowData);
			}

			private ScriptClassDescriptor[] CreateVisibleColumnsScriptDescriptors()
			{
				IList<GridViewColumn> visibleColumns = gridView.Columns.GetVisibleColumns();
				ScriptClassDescriptor[] descriptors = new ScriptClassDescriptor[visibleColumns.Count];
				for (int i = 0; i < visibleColumns.Count; i++)
				{
					descriptors[i] = visibleColumns[i].BuildScriptDescriptor();
				}
				return descriptors;
			}

			/// <summary>
			/// Only visible operations are described, so the array can be shorter than
			/// SelectedRowOperations.
			/// </summary>
			private ScriptClassDescriptor[] CreateGridOperationDescriptors()
			{
				List<ScriptClassDescriptor> descriptors = 
					new List<ScriptClassDescriptor>(gridView.SelectedRowOperations.Count);
				for (int i = 0; i < gridView.SelectedRowOperations.Count; i++)
				{
					GridViewSelectedRowOperation operation = gridView.SelectedRowOperations[i];
					if (operation.Visible)
					{
						descriptors.Add(operation.BuildScriptDescriptor());
					}
				}
				return descriptors.ToArray();
			}

			GridView gridView;
		}

		/// <summary>
		/// Shows either the status title or a selection summary with select-all and clear-selection
		/// links.
		/// </summary>
		private class GridViewStatusPanel : GridViewChildPanel
		{
			#region Public Members

			public LabelWithoutID TitleLabel
			{
				get
				{
					EnsureChildControls();
					return titleLabel; 
				}
			}

			#endregion

			#region Protected Methods

			protected override void CreateChildControls()
			{
				CssClass = statusPanelCssClass;

				this.titleLabel = new LabelWithoutID();
				Controls.Add(this.titleLabel);
				this.titleLabel.CssClass = statusTitleLabelCssClass;

				this.selectObjectsPanel = new PanelWithoutID();
				Controls.Add(this.selectObjectsPanel);
				this.selectObjectsPanel.Visible = false;
				this.selectObjectsPanel.CssClass = statusSelectObjectsPanelCssClass;
				this.selectObjectsLabel = new LabelWithoutID();
				this.selectObjectsPanel.Controls.Add(this.selectObjectsLabel);
				this.selectObjectsPanel.Controls.Add(new LiteralControl("&nbsp;"));

				this.selectAllObjectsLink = new HyperLinkWithoutID();
				this.selectObjectsPanel.Controls.Add(this.selectAllObjectsLink);
				this.selectAllObjectsLink.CssClass = selectAllObjectsLinkCssClass;
				this.selectAllObjectsLink.Text = CommonStrings.SelectAllObjectsAllPages;

				this.selectAllObjectsLink.NavigateUrl = "javascript:{}";

				this.deselectAllObjectsLink = new HyperLinkWithoutID();
				this.selectObjectsPanel.Controls.Add(this.deselectAllObjectsLink);
				this.deselectAllObjectsLink.CssClass = deselectAllObjectsLinkCssClass;
				this.deselectAllObjectsLink.Text = CommonStrings.ClearSelection;

				this.deselectAllObjectsLink.NavigateUrl = "javascript:{}";
			}

			/// <summary>
			/// Subscribing here makes the summary depend on the selection as it stands after this
			/// request's postback commands have run.
			/// </summary>
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);

				Page.PreRenderComplete+=Page_PreRenderComplete;
			}

			/// <summary>
			/// With nothing selected only the title shows. With all rows selected the template is
			/// filled with the "all" text and only the clear link shows. One key uses the singular
			/// text, and n keys fill the template with n; select-all is then offered only while the
			/// page bar is visible.
			/// </summary>
			private void Page_PreRenderComplete(object sender, EventArgs e)
			{
				EnsureChildControls();

				GridView parentGridView = FindParentGridView();

				this.selectObjectsPanel.Visible = true;
				if (parentGridView.SelectRowColumn.SelectedRowKeys.Count == 0
					&& !parentGridView.SelectRowColumn.AllRowsSelected)
				{
					titleLabel.ClientVisible = true;
					selectObjectsPanel.ClientVisible = false;
				}
				else
				{
					titleLabel.ClientVisible = false;
					selectObjectsPanel.ClientVisible = true;
					if (parentGridView.SelectRowColumn.AllRowsSelected)
					{
						selectObjectsLabel.Text = String.Format(
							CultureInfo.CurrentCulture,
							ClientStrings.ObjectsSelectedTemplate,
							ClientStrings.All);
						selectAllObjectsLink.ClientVisible = false;
						deselectAllObjectsLink.ClientVisible = true;
					}
					else
					{
						if (parentGridView.SelectRowColumn.SelectedRowKeys.Count == 1)
						{
							selectObjectsLabel.Text = ClientStrings.ObjectSelected;
						}
						else
						{
							selectObjectsLabel.Text = String.Format(
								CultureInfo.CurrentCulture,
								ClientStrings.ObjectsSelectedTemplate,
								parentGridView.SelectRowColumn.SelectedRowKeys.Count);

						}
						deselectAllObjectsLink.ClientVisible = false;
						selectAllObjectsLink.ClientVisible = 
							parentGridView.contentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.Visible;
					}
				}
			}

			#endregion

			#region Private Fields

			private LabelWithoutID titleLabel;
			private PanelWithoutID selectObjectsPanel;
			private LabelWithoutID selectObjectsLabel;
			private HyperLinkWithoutID selectAllObjectsLink;
			private HyperLinkWithoutID deselectAllObjectsLink;

			#endregion
		}

		/// <summary>
		/// Holds the controls of the embedded row operations and an optional title.
		/// </summary>
		private class GridViewSelectedRowOperationsPanel : GridViewChildPanel
		{
			#region Protected Methods

			protected override void CreateChildControls()
			{
				CssClass = operationsPanelCssClass;
			}

			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);

				CreateOperationControls();

				Page.PreRenderComplete+=Page_PreRenderComplete;
			}

			/// <summary>
			/// Each embedded operation refreshes its visibility and shows or hides its own panel;
			/// if none is visible, the whole panel is hidden. Non-embedded operations never keep it
			/// shown.
			/// </summary>
			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				GridView gridView = FindParentGridView();

				bool visible = false;
				for (int i = 0; i < gridView.SelectedRowOperations.Count; i++)
				{
					var operation = gridView.SelectedRowOperations[i];
					if (operation.IsEmbedded)
					{
						operation.UpdateVisibility();
						operation.ControlParentPanel.Visible = operation.Visible;
						if (operation.Visible)
						{
							visible = true;
						}
					}
				}

				if (!visible)
				{
					Visible = false;
				}
			}

			#endregion

			#region Private Methods

			/// <summary>
			/// Runs from OnLoad. Every operation gets a SelectedForExecution handler that bubbles a
			/// command, but only embedded operations get a panel and controls of their own.
			/// </summary>
			private void CreateOperationControls()
			{
				EnsureChildControls();

				GridView gridView = FindParentGridView();
				if (gridView.SelectedRowOperations.Count == 0)
				{
					return;
				}

				if (gridView.DisplaySelectedRowOperationsTitle)
				{
					this.titlePanel = new Panel();
					Controls.Add(this.titlePanel);
					this.titlePanel.CssClass = operationsTitlePanelCssClass;
					this.titlePanel.Controls.Add(new LiteralControl(Strings.OnSelection));
				}

				for (int i = 0; i < gridView.SelectedRowOperations.Count; i++)
				{
					var operation = gridView.SelectedRowOperations[i];
					operation.SelectedForExecution += this.Operation_SelectedForExecution;
					if (operation.IsEmbedded)
					{
						Panel controlParentPanel = new Panel();
						Controls.Add(controlParentPanel);
						controlParentPanel.CssClass = operationPanelCssClass;
						operation.CreateControl(controlParentPanel);
					}
				}
			}

			/// <summary>
			/// Adds the highlight class while any row, or all rows, are selected.
			/// </summary>
			private void Page_PreRenderComplete(object sender, EventArgs e)
			{
				GridView gridView = FindParentGridView();
				if (gridView.SelectRowColumn.AllRowsSelected ||
					gridView.SelectRowColumn.SelectedRowKeys.Count != 0)
				{
					CssClass = HtmlUtils.AddCssClass(CssClass, gridView.HighlightCssClass);
				}
			}

			private void Operation_SelectedForExecution(object sender, EventArgs e)
			{
				CommandEventArgs args = new CommandEventArgs(
					OperationSelectedForExecutionCommandName, null);
				RaiseBubbleEvent(sender, args);
			}

			private Panel titlePanel;

			#endregion
		}

		/// <summary>
		/// A rollup button listing one checkbox per selective column; each checkbox's ID and value
		/// attribute are the column name, so the posted value names the column.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.GridViewColumnChooser")]
		private sealed class GridViewColumnChooser : RollupButton, IPostBackEventHandler
		{
			public event EventHandler ColumnChoose
			{
				add {Events.AddHandler(columnChooseKey, value);}
				remove {Events.RemoveHandler(columnChooseKey, value);}
			}

			#region IPostBackEventHandler implementation

			public void RaisePostBackEvent(string eventArgument)
			{
				OnColumnChoose(EventArgs.Empty);
			}

			#endregion

			#region Control overrides

			/// <summary>
			/// Syncs each checkbox's text and checked state with its column, sorts them, then
			/// clears and refills the panel so each checkbox is added exactly once.
			/// </summary>
			public override void DataBind()
			{
				base.DataBind();
				foreach (CheckBox checkBox in CheckBoxes)
				{
					string columnName = checkBox.InputAttributes["value"];
					GridViewColumn column = ParentGrid.Columns[columnName];
					if (column != null)
					{
						checkBox.Text = column.Title;
						checkBox.Checked = column.Visible;
					}
				}
				CheckBoxes.Sort(ComparerCheckBoxes);
				checkBoxesPanel.Controls.Clear();
				InsertCheckBoxPanels();
			}

			/// <summary>
			/// Adding the checkboxes during Load still lets them pick up posted data, because
			/// ASP.NET retries postback data for controls added late; GetVisibleColumnsNames
			/// depends on that.
			/// </summary>
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);
				InsertCheckBoxPanels();
			}

			#endregion

			#region RollupButton overrides

			/// <summary>
			/// submitFormStatement is a postback reference with a null argument; when the client
			/// runs it, RaisePostBackEvent raises ColumnChoose, just like the OK button does.
			/// </summary>
			protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
			{
				base.BuildScriptDescriptor(descriptor);
				descriptor.AddElementProperty("checkBoxesPanelElement", checkBoxesPanel.ClientID);
				descriptor.AddElementProperty("okButton", okButton.ClientID);
				descriptor.AddElementProperty("cancelButton", cancelButton.ClientID);
				descriptor.AddProperty(
					"submitFormStatement",
					Page.ClientScript.GetPostBackEventReference(this, null));
			}

			/// <summary>
			/// The trigger is a do-nothing link around a fixed 23 by 15 pixel icon.
			/// </summary>
			protected override void PopulateTriggerPanel()
			{
				HyperLink link = new HyperLink();
				link.NavigateUrl = "javascript:{}";
				TriggerPanel.Controls.Add(link);

				this.triggerImage = new Image();
				this.triggerImage.ImageUrl = "~/Images/columnchooser.icon.png";
				this.triggerImage.Width = new Unit(23, UnitType.Pixel);
				this.triggerImage.Height = new Unit(15, UnitType.Pixel);
				link.Controls.Add(this.triggerImage);
			}

			protected override void PopulateContentPanel()
			{
				Panel titlePanel = new Panel();
				titlePanel.ID = "titlePanel";
				titlePanel.CssClass = titlePanelCssClass;
				titlePanel.Controls.Add(new LiteralControl(Strings.AddRemoveColumn));
				ContentPanel.Controls.Add(titlePanel);

				this.checkBoxesPanel = new Panel();
				this.checkBoxesPanel.ID = "CheckBoxesPanel";
				this.checkBoxesPanel.CssClass = checkBoxesPanelCssClass;
				ContentPanel.Controls.Add(this.checkBoxesPanel);

				Panel footerPanel = new Panel();
				footerPanel.CssClass = footerPanelCssClass;
				ContentPanel.Controls.Add(footerPanel);

				this.okButton = new Button();
				this.okButton.ID = "OkBtn";
				this.okButton.Text = Strings.Ok;
				this.okButton.Click += new EventHandler(OkButton_Click);
				this.okButton.CssClass = okButtonCssClass;
				footerPanel.Controls.Add(this.okButton);

				this.cancelButton = new HtmlInputButton();
				this.cancelButton.ID = "CancelBtn";
				this.cancelButton.Value = Strings.Cancel;
				this.cancelButton.Attributes["class"] = cancelButtonCssClass;
				footerPanel.Controls.Add(this.cancelButton);
				
			}

			#endregion

			#region Private Constants

			private const string titlePanelCssClass = "header";
			private const string checkBoxesPanelCssClass = "content";
			private const string footerPanelCssClass = "footer";
			private const string okButtonCssClass = "button bold";
			private const string cancelButtonCssClass = "button";
			private const string checkBoxCssClass = "checkbox";

			#endregion

			#region Public properties

			public GridView ParentGrid
			{
				get { return parentGrid; }
				set { parentGrid = value; }
			}

			#endregion

			#region Public/internal methods

			/// <summary>
			/// For each checked box, the posted form value is read; since value was set to the
			/// column name, this yields the names of the columns to show.
			/// </summary>
			public IList<string> GetVisibleColumnsNames()
			{
				var visibleColumnsNames = new List<string>();
				if (this.CheckBoxes != null)
				{
					for (int i = 0; i < this.CheckBoxes.Count; i++)
					{
						CheckBox checkBox = this.CheckBoxes[i];
						if (checkBox.Checked)
						{
							string columnName = Context.Request.Form[checkBox.UniqueID];
							visibleColumnsNames.Add(columnName);
						}
					}
				}
				return visibleColumnsNames;
			}

			#endregion

			#region Private properties

			private List<CheckBox> CheckBoxes
			{
				get
				{
					if (checkBoxes == null)
					{
						checkBoxes = CreateCheckBoxes();
					}
					return checkBoxes;
				}
			}

			#endregion

			#region Private methods

			/// <summary>
			/// ParentGrid must be set before first use; CreateTablePanel assigns it immediately
			/// after creating the chooser.
			/// </summary>
			private List<CheckBox> CreateCheckBoxes()
			{
				if (ParentGrid == null)
				{
					string errorText = ExceptionHelper.FormatMessage(
						Strings.RequiredPropertyIsNotSpecifiedTemplate, "ParentGrid", ClientID);
					throw new InvalidOperationException(errorText);
				}

				List<CheckBox> newCheckBoxes = new List<CheckBox>();
				for (int i = 0; i < ParentGrid.Columns.Count; i++)
				{
					GridViewColumn column = ParentGrid.Columns[i];
					if (column.IsSelective)
					{
						CheckBox checkBox = new CheckBox();
						checkBox.CssClass = checkBoxCssClass;
						checkBox.ID = column.Name;
						checkBox.InputAttributes["value"] = column.Name;
						newCheckBoxes.Add(checkBox);
					}
				}
				return newCheckBoxes;
			}

			/// <summary>
			/// Checked boxes sort before unchecked ones, and ties are ordered by title under the
			/// current culture, so checked "Phone" comes before unchecked "Email", and "Email"
			/// before "Name" when both are checked.
			/// </summary>
			private static int ComparerCheckBoxes(CheckBox x, CheckBox y)
			{
				if (x.Checked && !y.Checked)
				{
					return -1;
				}
				else
				{
					if (!x.Checked && y.Checked)
					{
						return 1;
					}
				}
				return StringComparer.CurrentCulture.Compare(x.Text, y.Text);
			}

			/// <summary>
			/// Wraps each checkbox in its own Panel; it does not clear the container, so callers
			/// that run it again, like DataBind, clear it first.
			/// </summary>
			private void InsertCheckBoxPanels()
			{
				for (int i = 0; i < CheckBoxes.Count; i++)
				{
					CheckBox checkBox = CheckBoxes[i];

					Panel panelWithOneCheckBox = new Panel();
					panelWithOneCheckBox.Controls.Add(checkBox);
					checkBoxesPanel.Controls.Add(panelWithOneCheckBox);
				}
			}

			private void OnColumnChoose(EventArgs args)
			{
				EventHandler handler = (EventHandler)Events[columnChooseKey];
				if (handler != null)
				{
					handler(this, args);
				}
			}
	
			#endregion

			#region ControlEvent handlers

			/// <summary>
			/// The server-side OK button and the client submit statement both end up raising
			/// ColumnChoose.
			/// </summary>
			private void OkButton_Click(object sender, EventArgs e)
			{
				OnColumnChoose(EventArgs.Empty);
			}
			#endregion

			#region Private fields

			private static readonly object columnChooseKey = new object();

			#endregion

			#region Private instance fields

			private Image triggerImage;
			private Panel checkBoxesPanel;
			private Button okButton;
			private HtmlInputButton cancelButton;
			private GridView parentGrid;
			private List<CheckBox> checkBoxes;

			#endregion
		}

		/// <summary>
		/// Common base for the grid's child panels, linking IGridViewChildPanel.Visible to an
		/// overridable visibility mapping and offering a lookup of the owning grid.
		/// </summary>
		private class GridViewChildPanel : PanelWithoutID, IGridViewChildPanel
		{
			#region IGridViewChildPanel implementation
			
			bool IGridViewChildPanel.Visible
			{
				get { return VisibleForGridViewChildPanel; }
				set { VisibleForGridViewChildPanel = value; }
			}

			#endregion

			#region Protected members

			/// <summary>
			/// Walks up the parent chain and stops at the Page; throws InvalidOperationException
			/// when the panel is not inside a GridView.
			/// </summary>
			protected GridView FindParentGridView()
			{
				for (Control control = Parent; control != null; control = control.Parent)
				{
					if (control is Page)
						break;

					GridView gridView = control as GridView;
					if (gridView != null)
					{
						return gridView;
					}
				}
				throw new InvalidOperationException();
			}

			/// <summary>
			/// By default maps onto server-side Visible; the panels that switch views on the client
			/// override it to use ClientVisible.
			/// </summary>
			protected virtual bool VisibleForGridViewChildPanel
			{
				get { return Visible; }
				set { Visible = value; }
			}
			
			#endregion
		}

		#endregion
	}
}
