using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ApprovalRequests
{
	/// <summary>
	/// Represents a grid of the approval requests to approve or canel.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.ApprovalRequestGridControl")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/ApprovalRequests/ApprovalRequestGridControl.js")]
	public class ApprovalRequestGrid
		: GridControl<IApprovalRequestGrid>,
			IApprovalRequestGrid
	{
	#region controls

		/// <summary>
		/// The statuses DropDownList.
		/// </summary>
		protected DropDownList StatusDropDown;
		/// <summary>
		/// The DirectoryDataSource control that allows using objects' search engine
		/// for approval requests to load and filter only approval requests.
		/// </summary>
		protected DirectoryDataSource DataSource;
		/// <summary>
		/// Directory icon for the object type.
		/// </summary>
		protected Image ObjectTypeDirIcon;
		/// <summary>
		/// Panel that contains DirectoryGridView control. (<see cref="Grid"/>)
		/// </summary>
		protected Panel GridViewPnl;
		/// <summary>
		/// The grid of the approval requests.
		/// </summary>
		protected DirectoryGridView Grid;
		/// <summary>
		/// Panel that contains the approve and deny controls.
		/// </summary>
		protected Panel ApproveDenyPanel;
		/// <summary>
		/// The button that approves the selected requests.
		/// </summary>
		protected Button ApproveButton;
		/// <summary>
		/// The button that denies the selected requests.
		/// </summary>
		protected Button DenyButton;
		/// <summary>
		/// The text box where users can type a denial reason.
		/// </summary>
		protected TextBox DenialReasonTextBox;
		/// <summary>
		/// The cue text extender that allows adding hint text to the denial reason text box.
		/// </summary>
		protected CueTextBoxExtender DenialReasonCueExtender;
		/// <summary>
		/// Panel that contains the cancel controls.
		/// </summary>
		protected Panel CancelPanel;
		/// <summary>
		/// The button that cancels the selected requests.
		/// </summary>
		protected Button CancelButton;
		/// <summary>
		/// The text box where users can type a cancellation reason.
		/// </summary>
		protected TextBox CancellationReasonTextBox;
		/// <summary>
		/// The cue text extender that allows adding hint text to the cancellation reason text box.
		/// </summary>
		protected CueTextBoxExtender CancellationReasonCueExtender;
		/// <summary>
		/// Panel that conatins a message in case when nothing was found. (<see cref="Grid"/>)
		/// </summary>
		protected Panel NoObjectsPnl;

	#endregion

		#region properties

		/// <summary>
		/// Gets or sets the type of the grid.
		/// </summary>
		public ApprovalRequestGridType Type
		{
			get
			{
				// Defaults to MyApprovalRequests when the type was never set.
				ApprovalRequestGridType result = ViewStateAccessor.GetValue<ApprovalRequestGridType>("Type", ApprovalRequestGridType.MyApprovalRequests); ;

				return result;
			}
			set
			{
				ViewStateAccessor.SetValue<ApprovalRequestGridType>("Type", value);
			}
		}

		protected bool DisplayApproveDenyButtons
		{
			get
			{
				return ApproveDenyPanel.Visible;
			}
			set
			{
				ApproveDenyPanel.Visible = value;
			}
		}

		protected bool DisplayCancelButton
		{
			get
			{
				return CancelPanel.Visible;
			}
			set
			{
				CancelPanel.Visible = value;
			}
		}

		protected bool DisplayRequestTypeDropDownList
		{
			get
			{
				return StatusDropDown.Visible;
			}
			set
			{
				StatusDropDown.Visible = value;
			}
		}

		protected bool DisplaySelectObjectCheckBoxes
		{
			get
			{
				return Grid.AutoGenerateSelectCheckBoxes;
			}
			set
			{
				Grid.AutoGenerateSelectCheckBoxes = value;
			}
		}

		/// <summary>
		/// Overrided <see cref="GridControl{T}.GridView"/>.
		/// Gets the DirectoryGridView control that is used for grid rendering.
		/// </summary>
		protected override ScriptGridView GridView
		{
			get
			{
				return Grid;
			}
		}

		/// <summary>
		/// Overrided <see cref="GridControl{T}.GridViewPanel"/>.
		/// Gets the panel control that contains Grid.
		/// </summary>
		protected override Panel GridViewPanel
		{
			get
			{
				return GridViewPnl;
			}
		}

		/// <summary>
		/// Overrided <see cref="GridControl{T}.NoObjectsPanel"/>.
		/// Gets the panel control that is to be shown when Grid is empty.
		/// </summary>
		protected override Panel NoObjectsPanel
		{
			get
			{
				return NoObjectsPnl;
			}
		}

		/// <summary>
		/// Gets the approval state used to get the approval requests to approve.
		/// </summary>
		protected ADM_APPROVALSTATE_ENUM State
		{
			get
			{
				// Zero when the drop-down has no selection or a non-numeric value; zero is not one
				// of the listed states.
				ADM_APPROVALSTATE_ENUM result = 0;
				int intResult;
				if (!string.IsNullOrEmpty(StatusDropDown.SelectedValue) &&
						int.TryParse(StatusDropDown.SelectedValue, out intResult))
					result = (ADM_APPROVALSTATE_ENUM)intResult;

				return result;
			}
		}

		/// <summary>
		/// Gets or sets the object path used as the search base for retrieving 
		/// the approval requests to approve.
		/// </summary>
		/// <value>The object path.</value>
		/// <remarks>
		/// This value is passed to the data source object (see <see cref="DataSource"/>).
		/// </remarks>
		protected string SearchBaseObjectPath
		{
			get
			{
				return DataSource.SearchBaseObjectPath;
			}
			set
			{
				DataSource.SearchBaseObjectPath = value;
			}
		}

		/// <summary>
		/// Gets or sets the search filter used to retrieve the approval 
		/// requests to approve. 
		/// </summary>
		/// <value>An LDAP filter string.</value>
		/// <remarks>
		/// This value is passed to the data source object (see <see cref="DataSource"/>).
		/// </remarks>
		protected string SearchFilter
		{
			get
			{
				return DataSource.SearchFilter;
			}
			set
			{
				DataSource.SearchFilter = value;
			}
		}

		/// <summary>
		/// Gets the collection of the selected objects.
		/// </summary>
		protected ICollection<DirectoryObjectInfo> SelectedObjects
		{
			get
			{

				// Indexes refer to rows on the current page and are used to index DataKeys.
				ICollection<int> selectedIndexes = GridView.GetSelectedRowsIndexes();
				if (selectedIndexes.Count == 0)
					return new DirectoryObjectInfo[0];

				List<string> paths = new List<string>(selectedIndexes.Count);
				DataKeyArray keys = GridView.DataKeys;

				AdsPath currentPath;
				foreach (int index in selectedIndexes)
				{
					currentPath = keys[index].Value as AdsPath;
					// Rows whose key is not an AdsPath are skipped, so the result may hold fewer
					// objects than were selected.
					if (currentPath != null)
						paths.Add(currentPath.ToString());
				}

				// Avoids a directory query when no usable path remains.
				if (paths.Count == 0)
					return new DirectoryObjectInfo[0];
				DirectoryObjectInfoDalc directoryObjectInfoDalc = new DirectoryObjectInfoDalc(ExecutionContext);

				// Objects are reloaded from the directory with the grid's required properties, so
				// data reflects the current state rather than what was rendered.
				return directoryObjectInfoDalc.SearchObjects(
						paths,
						GridView.RequiredDataProperties,
						null);
			}
		}

		#endregion

		#region methods from GridControl

		/// <summary>
		/// Specifies columns to be visible in the grid.
		/// </summary>
		/// <param name="columns">A collection that contains names of columns to be visible. For the list of possible column names, 
		/// see <see cref="IGridColumn.Name"></see>.</param>
		/// <exception cref="ArgumentNullException"><paramref name="columns"/> is <see langword="null"/>.</exception>
		public override void SetVisibleColumns(ICollection<string> columns)
		{
			base.SetVisibleColumns(columns);

			// To setup which properties are to be loaded, we should take it from SERVER-side 
			// required properties, because it depends on currently-displayed columns.
			ICollection<string> requiredProperties = Grid.RequiredDataProperties;
			// Copied to an array because SetPropertiesToLoad takes one; it must run after base
			// call so the list matches the new visible columns.
			string[] propertiesToLoadArray = new string[requiredProperties.Count];
			requiredProperties.CopyTo(propertiesToLoadArray, 0);

			DataSource.SetPropertiesToLoad(propertiesToLoadArray);
		}

		#endregion

		#region helpers

		/// <summary>
		/// Builds up the script descriptor for the control.
		/// </summary>
		/// <param name="descriptor">The descriptor to use for building script.</param>
		/// <exception cref="ArgumentNullException"><paramref name="descriptor"/> is <see langword="null"/>.</exception>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			// Only visible elements are passed to the client script; hidden ones are absent from
			// the descriptor, not set to null.
			if (ApproveButton.Visible)
				descriptor.AddElementProperty("approveButton", ApproveButton.ClientID);

			if (CancelButton.Visible)
				descriptor.AddElementProperty("cancelButton", CancelButton.ClientID);

			if (CancellationReasonTextBox.Visible)
				descriptor.AddElementProperty("cancellationReasonTextBox", CancellationReasonTextBox.ClientID);

			if (DenyButton.Visible)
				descriptor.AddElementProperty("denyButton", DenyButton.ClientID);

			if (DenialReasonTextBox.Visible)
				descriptor.AddElementProperty("denialReasonTextBox", DenialReasonTextBox.ClientID);

			if (GridView.Visible)
				descriptor.AddComponentProperty("gridView", GridView.ClientID);

		}

		/// <summary>
		/// Creates a new approval request grid presenter instance.
		/// </summary>
		/// <returns>New grid presenter instance.</returns>
		protected override GridControlPresenter<IApprovalRequestGrid> CreatePresenter()
		{
			return new ApprovalRequestGridPresenter(this);
		}

		/// <summary>
		/// Initializes localization resources.
		/// </summary>
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			ApproveButton.Text = global::Resources.ApprovalRequestsStrings.Approve;
			// Width is parsed from a resource string with invariant culture so that decimal
			// separators do not depend on the user's culture.
			ApproveButton.Width = new Unit(global::Resources.ApprovalRequestsStrings.ApproveButtonWidth, System.Globalization.CultureInfo.InvariantCulture);
			DenyButton.Text = global::Resources.ApprovalRequestsStrings.Deny;
			DenialReasonCueExtender.CueText = global::Resources.ApprovalRequestsStrings.TypeDenialReason;
			CancellationReasonCueExtender.CueText = global::Resources.ApprovalRequestsStrings.TypeCancellationReason;
			CancelButton.Text = global::Resources.Strings.Cancel;
		}

		/// <summary>
		/// Restores view state settings from a previously saved state.
		/// </summary>
		/// <param name="savedState">The state to load.</param>
		protected override void LoadControlState(object savedState)
		{
			if (savedState == null)
				return;

			// Mirrors SaveControlState: First is the base state, Second the selected status index.
			Pair pair = (Pair)savedState;
			base.LoadControlState(pair.First);
			// Restores by index, so the item list must be built in the same order before this
			// runs; OnInit adds the items.
			StatusDropDown.SelectedIndex = (int)pair.Second;
		}

		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			//Initializes the StatusDropDown list
			StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_STATE_NEW));
			StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_STATE_APPROVED));
			StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_STATE_DENIED));
			StatusDropDown.Items.Add(CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_STATE_CANCELED));
			StatusDropDown.SelectedIndexChanged += new EventHandler(StatusDropDown_SelectedIndexChanged);

			// Default columns are applied only on the first request; on postback they come from
			// control state.
			if (!IsPostBack)
				SetVisibleColumns(new string[] { "OperationToApprove", "RequestInitiator", "RequestDate" });

			Grid.RowDataBound += new GridViewRowEventHandler(Grid_RowDataBound);
			Grid.RowCreated += new GridViewRowEventHandler(Grid_RowCreated);

			// Initialize column icons
			DirectoryObjectType objectType = WebConfig.Current.GetObjectType("user");
			GridObjectGuidColumn column;

			// Columns 1 and 3 are cast directly, so markup must keep object GUID columns at these
			// positions or the cast throws.
			column = (GridObjectGuidColumn)Grid.Columns[1];
			column.ObjectTypeIconsDir = ObjectTypeDirIcon.ImageUrl;
			if (objectType != null)
				column.ObjectTypes.Add(objectType);

			column = (GridObjectGuidColumn)Grid.Columns[3];
			column.ObjectTypeIconsDir = ObjectTypeDirIcon.ImageUrl;
			if (objectType != null)
				column.ObjectTypes.Add(objectType);

			// Initialize buttons
			ApproveButton.Click += new EventHandler(ApproveButton_Click);
			DenyButton.Click += new EventHandler(DenyButton_Click);
			CancelButton.Click += new EventHandler(CancelButton_Click);
		}

		/// <summary>
		/// Raises the Load event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Canceled is listed only for the ApprovedByMeRequests type; removal happens in
			// OnLoad, after control state restored the selected index.
			if (Type != ApprovalRequestGridType.ApprovedByMeRequests)
			{
				ListItem item = CreateStatusListItem(ADM_APPROVALSTATE_ENUM.ADM_STATE_CANCELED);
				// Items are matched by value, so a new item built for the same status finds the
				// existing one.
				StatusDropDown.Items.Remove(StatusDropDown.Items.FindByValue(item.Value));
			}
			// Presenter loads only after the status list is final.
			Presenter.Load();
		}

		/// <summary>
		/// Saves any view state changes that have occurred since the last page postback.
		/// </summary>
		/// <returns>Returns the view state changes since the last page postback.</returns>
		protected override object SaveControlState()
		{
			Pair pair = new Pair();
			pair.First = base.SaveControlState();
			pair.Second = StatusDropDown.SelectedIndex;
			return pair;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Occurs when the StatusDropDown list index is changed in order to change
		/// the result set of the grid. 
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void StatusDropDown_SelectedIndexChanged(object sender, EventArgs e)
		{
			((ApprovalRequestGridPresenter)Presenter).ChangeStatus();
		}

		private static ListItem CreateStatusListItem(ADM_APPROVALSTATE_ENUM status)
		{
			return new ListItem
				(ApprovalStateInfo.Create(status).Title,
					((int)status).ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		private static void Grid_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				// Alternating styles follow the item's data index, so rows keep their style
				// pattern across pages.
				e.Row.CssClass = e.Row.DataItemIndex % 2 == 0 ? "tr1" : "tr2";
				DirectoryObjectInfo objectInfo = (DirectoryObjectInfo)e.Row.DataItem;

				ApprovalStateInfo state = null;
				// States unknown to ApprovalStateInfo.Create yield null, which hides the icon and
				// status label.
				if (objectInfo.Contains("adm-ApprovalState"))
					state = ApprovalStateInfo.Create((ADM_APPROVALSTATE_ENUM)objectInfo.GetSingleValueProperty("adm-ApprovalState"));

				Image stateIcon = (Image)e.Row.FindControl("RequestTypeIcon");
				if (state != null)
					stateIcon.ImageUrl = VirtualPathUtility.Combine(stateIcon.ImageUrl, state.SmallIcon);
				else
					stateIcon.Visible = false;

				OperationDescriptionViewer operationViewer = (OperationDescriptionViewer)e.Row.FindControl("DesacriptionXmlViewer");
				Label descriptionLabel = (Label)e.Row.FindControl("DescriptionLabel");

				if (objectInfo.Contains("adm-DescriptionOfOperationToApprove"))
					descriptionLabel.Text = HttpUtility.HtmlEncode((string)objectInfo.GetSingleValueProperty("adm-DescriptionOfOperationToApprove"));

				// The failure handler is attached before DescriptionXml is set so a parse failure
				// during assignment falls back to the plain label.
				operationViewer.XmlParsingFailed += new EventHandler(OperationViewer_XmlParsingFailed);
				if (objectInfo.Contains("adm-DescriptionOfOperationToApproveXml"))
					operationViewer.DescriptionXml = (string)objectInfo.GetSingleValueProperty("adm-DescriptionOfOperationToApproveXml");
				else
				{
					operationViewer.Visible = false;
					descriptionLabel.Visible = true;
				}

				Label requestDate = e.Row.FindControl("RequestDate") as Label;
				if (requestDate != null)
				{
					if (objectInfo.Contains("adm-ApprovalRequestCreationTime"))
					{
						long fileTime = (long)objectInfo.GetSingleValueProperty("adm-ApprovalRequestCreationTime");
						// The creation time is stored as a Windows file time and shown in local
						// time.
						DateTime dateTime = DateTime.FromFileTime(fileTime);

						requestDate.Text = FormattedMessageUtils.ConvertDateToShortString(dateTime);
					}
					else
						requestDate.Visible = false;
				}

				Label stateLabel = (Label)e.Row.FindControl("StatusLabel");
				if (state != null)
					stateLabel.Text = state.Title;
				else
					stateLabel.Visible = false;
			}
		}

		/// <summary>
		/// Occurs when a row is created in a GridView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A GridViewRowEventArgs that contains the event data.</param>
		private void Grid_RowCreated(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.Pager)
				PaginationUtils.InitPages(Grid, (Panel)e.Row.FindControl("ContainerPanel"));
		}

		private static void OperationViewer_XmlParsingFailed(object source, EventArgs args)
		{
			OperationDescriptionViewer viewer = (OperationDescriptionViewer)source;
			viewer.Visible = false;
			// Falls back to the plain-text label in the same row.
			viewer.NamingContainer.FindControl("DescriptionLabel").Visible = true;
		}

		/// <summary>
		/// Occurs when the ApproveButton is clicked to approve the currently selected 
		/// approval requests in the grid.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void ApproveButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			((ApprovalRequestGridPresenter)Presenter).ApproveSelectedObjects();
		}

		/// <summary>
		/// Occurs when the DenyButton is clicked to deny the currently selected 
		/// approval requests in the grid.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void DenyButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			// TextBoxWasChanged tells typed text from the cue hint, so the hint is never sent as a
			// reason.
			if (DenialReasonCueExtender.TextBoxWasChanged)
			{
				((ApprovalRequestGridPresenter)Presenter).DenySelectedObjects(DenialReasonTextBox.Text);
				// Cleared after denial so the reason is not reused for the next action.
				DenialReasonTextBox.Text = String.Empty;
			}
			else
				((ApprovalRequestGridPresenter)Presenter).DenySelectedObjects(String.Empty);
		}

		/// <summary>
		/// Occurs when the CancelButton is clicked to cancel the currently selected 
		/// approval requests in the grid.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void CancelButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			// Unlike denial, the cancellation text box is not cleared afterwards.
			if (CancellationReasonCueExtender.TextBoxWasChanged)
				((ApprovalRequestGridPresenter)Presenter).CancelSelectedObjects(CancellationReasonTextBox.Text);
			else
				((ApprovalRequestGridPresenter)Presenter).CancelSelectedObjects(String.Empty);
		}

		#endregion


		#region IApprovalRequestGrid Members

		bool IApprovalRequestGrid.DisplayApproveDenyButtons
		{
			get
			{
				return DisplayApproveDenyButtons;
			}
			set
			{
				DisplayApproveDenyButtons = value;
			}
		}

		bool IApprovalRequestGrid.DisplayCancelButton
		{
			get
			{
				return DisplayCancelButton;
			}
			set
			{
				DisplayCancelButton = value;
			}
		}

		bool IApprovalRequestGrid.DisplayRequestTypeDropDownList
		{
			get
			{
				return DisplayRequestTypeDropDownList;
			}
			set
			{
				DisplayRequestTypeDropDownList = value;
			}
		}

		bool IApprovalRequestGrid.DisplaySelectObjectCheckBoxes
		{
			get
			{
				return DisplaySelectObjectCheckBoxes;
			}
			set
			{
				DisplaySelectObjectCheckBoxes = value;
			}
		}

		string IApprovalRequestGrid.SearchBaseObjectPath
		{
			get
			{
				return SearchBaseObjectPath;
			}
			set
			{
				SearchBaseObjectPath = value;
			}
		}

		string IApprovalRequestGrid.SearchFilter
		{
			get
			{
				return SearchFilter;
			}
			set
			{
				SearchFilter = value;
			}
		}

		ADM_APPROVALSTATE_ENUM IApprovalRequestGrid.State
		{
			get
			{
				return State;
			}
		}

		ApprovalRequestGridType IApprovalRequestGrid.Type
		{
			get
			{
				return Type;
			}
		}

		ICollection<DirectoryObjectInfo> IApprovalRequestGrid.SelectedObjects
		{
			get
			{
				return SelectedObjects;
			}
		}

		#endregion
	}
}
