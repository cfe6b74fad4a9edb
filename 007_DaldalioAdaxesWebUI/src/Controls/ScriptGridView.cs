/*
 * An ASP.NET GridView that also acts as an AJAX script control: it adds a checkbox command column
 * to the generated columns, and it puts sort icons, a column chooser and percentage widths into
 * the header cells. During pre-render it attaches each bound row's serialized data item, and each
 * column's client parameters, as expando attributes. It then registers with the page's
 * ScriptManager, and it throws if the page has none. Rows are mapped to data items in
 * OnRowDataBound, the map is cleared in OnDataBinding and read in OnPreRender. The last bound row
 * count is kept in control state so that postbacks can rebuild placeholder rows. Page_LoadComplete
 * forces any pending data binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Represents the web control data grid.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ScriptGridViewControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ScriptGridViewControl")]
	public class ScriptGridView : GridView, IScriptControl
	{
		/// <summary>
		/// Weight given to any visible column that is not an IGridColumn or reports a weight of 0.
		/// CalculateTotalWidthWeight and InsertWidthInformation both apply it, so each cell's share
		/// is measured against the same total.
		/// </summary>
		internal const int WidthWeightDefault = 10;

		/// <summary>
		/// Identity key for the ColumnsChoose handlers in the Events list; only the object
		/// reference matters.
		/// </summary>
		private static readonly object columnsChooseKey = new object();

		/// <summary>
		/// CreateChildControls checks for this view state entry: when it is present the base class
		/// rebuilds the rows, and when it is absent the rows are rebuilt from lastRequestGridSize.
		/// </summary>
		private const string viewStateKeyItemCount = "_!ItemCount";

		private GridColumnChooser columnChooser;

		private GridCommandColumn commandColumn;

		private JavaScriptSerializer dataItemSerializer;

		private ViewStateAccessor viewStateAccessor;

		private BindingContext bindingContext;

		/// <summary>
		/// A value of -1 means no binding pass has recorded a row count yet; otherwise it holds the
		/// count from the last binding pass and travels through control state.
		/// </summary>
		private int lastRequestGridSize = -1;

		/// <summary>
		/// The full list last returned by CreateColumns, including the inserted command column,
		/// which the Columns collection does not contain; the width total is computed from this
		/// list when it exists.
		/// </summary>
		private ICollection createdColumns;

		/// <summary>
		/// Links each data row to the item it was bound to, so OnPreRender can serialize that item
		/// onto the row's client element.
		/// </summary>
		private readonly Dictionary<GridViewRow, object> rows2DataItemsMap = new Dictionary<GridViewRow, object>();

		private DataItemIdentityConverter dataItemIdentityConverter = DataItemIdentityConverter.DefaultConverter;

		/// <summary>
		/// Raised by OnColumnsChoose after the column chooser bubbles an event up to the grid.
		/// </summary>
		public event EventHandler ColumnsChoose
		{
			add
			{
				Events.AddHandler(columnsChooseKey, value);
			}
			remove
			{
				Events.RemoveHandler(columnsChooseKey, value);
			}
		}

		#region IScriptControl Members

		IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
		{
			return GetScriptDescriptors();
		}

		IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
		{
			return GetScriptReferences();
		}

		#endregion IScriptControl Members

		/// <summary>
		/// Gets or sets a value that indicates whether the Checkbox column should be auto-generated for this grid.
		/// </summary>
		[DefaultValue(false)]
		public bool AutoGenerateSelectCheckBoxes
		{
			get
			{
				return ViewStateAccessor.GetValue("AutoGenerateSelectCheckBoxes", false);
			}
			set
			{
				// The value is written only when it changes, and a rebind is requested only once
				// the control is initialized; the CommandColumnIndex, DataItemSerializer and sort
				// icon setters follow the same pattern.
				if (AutoGenerateSelectCheckBoxes != value)
				{
					ViewStateAccessor.SetValue("AutoGenerateSelectCheckBoxes", value);
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the column chooser.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridColumnChooser ColumnChooser
		{
			get
			{
				return columnChooser;
			}
			set
			{
				// A null value only clears the reference and leaves the previous chooser wherever
				// it was placed.
				if (value == null)
				{
					columnChooser = null;
					return;
				}

				// The previous chooser is removed from its container so that InsertColumnChooser
				// places only the new one into the header.
				if (columnChooser != null && columnChooser.Parent != null)
				{
					columnChooser.Parent.Controls.Remove(columnChooser);
				}
				columnChooser = value;
				columnChooser.ParentGrid = this;
			}
		}

		/// <summary>
		/// Gets or sets the start index for the columns associated with select column generation.
		/// </summary>
		[DefaultValue(0)]
		public int CommandColumnIndex
		{
			get
			{
				// This is the position in the created column list where CreateColumns inserts the
				// command column; values past the end are rewritten to the last position.
				return ViewStateAccessor.GetValue("CommandColumnIndex", 0);
			}
			set
			{
				if (CommandColumnIndex != value)
				{
					ViewStateAccessor.SetValue("CommandColumnIndex", value);
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the converter used to convert a data item into a string that unique defines data item.
		/// </summary>
		public DataItemIdentityConverter DataItemIdentityConverter
		{
			get
			{
				return dataItemIdentityConverter;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				dataItemIdentityConverter = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="JavaScriptSerializer"/> used to convert data items into strings.
		/// </summary>
		public JavaScriptSerializer DataItemSerializer
		{
			get
			{
				// The serializer is created lazily through the overridable factory; it serializes
				// both the row data items and the column client parameters.
				if (dataItemSerializer == null)
					dataItemSerializer = CreateDefaultDataItemSerializer();

				return dataItemSerializer;
			}
			set
			{
				if (dataItemSerializer != value)
				{
					dataItemSerializer = value;
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets the number of data rows in the grid.
		/// </summary>
		public int DataRowCount
		{
			get
			{
				// Only rows of type DataRow are counted.
				int dataRowCount = 0;
				foreach (GridViewRow row in Rows)
				{
					if (row.RowType == DataControlRowType.DataRow)
						++dataRowCount;
				}
				return dataRowCount;
			}
		}

		/// <summary>
		/// Gets the collection of names of data properties required by the grid control.
		/// </summary>
		public ICollection<string> RequiredDataProperties
		{
			get
			{
				// Values are gathered only from declared Columns that implement IGridColumn, in
				// column order, and duplicates are kept; the caller receives a read-only wrapper.
				List<string> requiredDataProperties = new List<string>();
				foreach (DataControlField column in Columns)
				{
					IGridColumn gridColumn = column as IGridColumn;
					if (gridColumn != null)
						requiredDataProperties.AddRange(gridColumn.GetRequiredProperties());
				}
				return requiredDataProperties.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets or sets a CSS to be applied to the selected row.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("selectedRowCssClass")]
		[DefaultValue("")]
		public string SelectedRowCssClass
		{
			get
			{
				return ViewStateAccessor.GetValue("SelectedRowCssClass", string.Empty);
			}
			set
			{
				// Unlike the sort icon properties, setting this value never requests a rebind.
				ViewStateAccessor.SetValue("SelectedRowCssClass", value);
			}
		}

		/// <summary>
		/// Gets or sets the source location of the sort ascending icon.
		/// </summary>
		[UrlProperty]
		[DefaultValue("")]
		public string SortAscendingIconUrl
		{
			get
			{
				return ViewStateAccessor.GetValue("SortAscendingIconUrl", string.Empty);
			}
			set
			{
				if (SortAscendingIconUrl != value)
				{
					ViewStateAccessor.SetValue("SortAscendingIconUrl", value);
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the source location of the sort descending icon.
		/// </summary>
		[UrlProperty]
		[DefaultValue("")]
		public string SortDescendingIconUrl
		{
			get
			{
				return ViewStateAccessor.GetValue("SortDescendingIconUrl", string.Empty);
			}
			set
			{
				if (SortDescendingIconUrl != value)
				{
					ViewStateAccessor.SetValue("SortDescendingIconUrl", value);
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the CSS to be applied to the sort icons.
		/// </summary>
		[DefaultValue("")]
		public string SortIconCssClass
		{
			get
			{
				return ViewStateAccessor.GetValue("SortIconCssClass", string.Empty);
			}
			set
			{
				if (SortIconCssClass != value)
				{
					ViewStateAccessor.SetValue("SortIconCssClass", value);
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Specifies whether a command column should be generated.
		/// </summary>
		protected virtual bool GenerateCommandColumn
		{
			get
			{
				// The command column is always created; this value only sets its Visible flag in
				// CreateColumns.
				return AutoGenerateSelectCheckBoxes;
			}
		}

		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				// The wrapper is created on first use over the control's ViewState.
				if (viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(ViewState);
				}
				return viewStateAccessor;
			}
		}

		/// <summary>
		/// Gets the collection of selected rows indexes. For selective grids only.
		/// </summary>
		public ICollection<int> GetSelectedRowsIndexes()
		{
			List<int> selectedRowsIndexes = new List<int>();
			for (int i = 0; i < Rows.Count; ++i)
			{
				// The result holds positions in Rows for rows whose select checkbox is checked. A
				// row without a control named SCBox is skipped, and the cast throws if that
				// control is not a CheckBox.
				CheckBox checkBox = (CheckBox)Rows[i].FindControl("SCBox");
				if (checkBox != null && checkBox.Checked)
					selectedRowsIndexes.Add(i);
			}
			return selectedRowsIndexes.AsReadOnly();
		}

		/// <summary>
		/// Gets the collection of selected data items identities. For selective grids only.
		/// </summary>
		public ICollection<string> GetSelectedRowsIdentities()
		{
			List<string> selectedRowsIdentities = new List<string>();
			for (int i = 0; i < Rows.Count; ++i)
			{
				CheckBox checkBox = (CheckBox)Rows[i].FindControl("SCBox");
				if (checkBox != null && checkBox.Checked)
				{
					string identity;
					// Rows bound in this request carry the identity in the value attribute set by
					// SelectCheckBox_DataBinding. Otherwise the identity is read from the form
					// field posted under the checkbox's UniqueID, because a checked HTML checkbox
					// posts its value attribute. Empty identities are dropped.
					if (! String.IsNullOrEmpty(checkBox.InputAttributes["value"]))
					{
						identity = checkBox.InputAttributes["value"];
					}
					else
					{
						identity = Context.Request[checkBox.UniqueID];
					}
					if (!String.IsNullOrEmpty(identity))
					{
						selectedRowsIdentities.Add(identity);
					}
				}
			}

			return selectedRowsIdentities.AsReadOnly();
		}

		protected virtual void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			// The base version only checks its argument; subclasses override it to add client
			// properties to the descriptor.
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");
		}

		protected override ICollection CreateColumns(PagedDataSource dataSource, bool useDataSource)
		{
			// generate data columns
			ICollection dataColumns = base.CreateColumns(dataSource, useDataSource);
			// Example: with 3 generated columns and CommandColumnIndex 5, the index exceeds the
			// count, so the command column is appended at position 3 and the property is set to 3.
			// With an index of 3 it is inserted at the end and the property is left unchanged.
			ArrayList columns = new ArrayList(dataColumns);

			// create and insert the command column
			commandColumn = CreateCommandColumn();
			if (CommandColumnIndex > columns.Count)
			{
				columns.Add(commandColumn);
				CommandColumnIndex = columns.Count - 1;
			}
			else
			{
				columns.Insert(CommandColumnIndex, commandColumn);
			}
			commandColumn.Visible = GenerateCommandColumn;

			// Kept so that CalculateTotalWidthWeight counts the command column and any generated
			// columns.
			createdColumns = columns;
			return columns;
		}

		internal virtual GridCommandColumn CreateCommandColumn()
		{
			return new GridCommandColumn();
		}

		protected override void CreateChildControls()
		{
			// Three paths are possible here. If the item count is in view state, the base class
			// rebuilds the rows. If no row count has been recorded, the grid binds only when a
			// rebind is pending. Otherwise it builds lastRequestGridSize placeholder rows from
			// null items, so that row controls such as select checkboxes exist with the same IDs
			// as in the previous response. It then drops their child view state and requests a
			// real rebind.
			if (ViewState[viewStateKeyItemCount] == null)
			{
				Controls.Clear();
				if (lastRequestGridSize < 0)
				{
					if (RequiresDataBinding)
						EnsureDataBound();
				}
				else
				{
					object[] dummyDataSource = new object[lastRequestGridSize];
					CreateChildControls(dummyDataSource, false);
					ClearChildViewState();
					RequiresDataBinding = true;
				}
			}
			else
			{
				base.CreateChildControls();
			}
		}

		protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{
			int itemCount = base.CreateChildControls(dataSource, dataBinding);
			// Only real binding passes record the count, so a placeholder rebuild does not count
			// as a binding.
			if (dataBinding)
				lastRequestGridSize = itemCount;

			return itemCount;
		}

		protected virtual JavaScriptSerializer CreateDefaultDataItemSerializer()
		{
			return new JavaScriptSerializer();
		}

		protected void EnsureScriptManager()
		{
			if (ScriptManager.GetCurrent(Page) == null)
			{
				// The exception message is built from a resource template filled with the
				// ScriptManager type name.
				string templateErrorMessage = global::Resources.Strings.ErrorScriptManagerRequiredTemplate;
				string errorMessage = ExceptionHelper.FormatMessage(templateErrorMessage,
					typeof(ScriptManager).FullName);
				throw new InvalidOperationException(errorMessage);
			}
		}

		protected override void InitializeRow(GridViewRow row, DataControlField[] fields)
		{
			base.InitializeRow(row, fields);

			if (row.RowType == DataControlRowType.Header)
			{
				for (int i = 0; i < row.Cells.Count; ++i)
				{
					DataControlFieldCell cell = (DataControlFieldCell)row.Cells[i];
					// A sort icon is added only to header cells whose field sort expression is
					// non-empty and equals the grid's current SortExpression. The icon is skipped
					// when the URL for the current direction is empty.
					if (!String.IsNullOrEmpty(cell.ContainingField.SortExpression)
						&& Object.Equals(cell.ContainingField.SortExpression, SortExpression))
					{
						string iconSource;
						string iconAltText;
						if (SortDirection == SortDirection.Ascending)
						{
							iconSource = SortAscendingIconUrl;
							iconAltText = global::Resources.Strings.AscendingOrder;
						}
						else
						{
							iconSource = SortDescendingIconUrl;
							iconAltText = global::Resources.Strings.DescendingOrder;
						}
						if (!String.IsNullOrEmpty(iconSource))
						{
							Image iconImage = new Image();
							iconImage.ImageUrl = iconSource;
							iconImage.AlternateText = iconAltText;
							iconImage.CssClass = SortIconCssClass;
							cell.Controls.Add(iconImage);
						}
					}
				}

				if (row.RowType == DataControlRowType.Header)
				{
					InsertColumnChooser(row);
				}
			}

			// Header rows have RowIndex -1, so with the header shown both the header and the first
			// data row get widths; with ShowHeader off, only the first data row gets them.
			if ((ShowHeader && row.RowType == DataControlRowType.Header) || row.RowIndex == 0)
			{
				InsertWidthInformation(row);
			}
		}

		protected virtual IEnumerable<ScriptDescriptor> GetScriptDescriptors()
		{
			// A disabled or hidden grid returns null, so no client component is described for it.
			if (!Enabled || !Visible)
				return null;

			ScriptControlDescriptorBuilder descriptorBuilder = ScriptControlDescriptorBuilder.CreateScriptDescriptorBuilder(this);
			ScriptControlDescriptor descriptor = descriptorBuilder.BuildScriptDescriptor();
			BuildScriptDescriptor(descriptor);
			return new ScriptDescriptor[] { descriptor };
		}

		protected virtual IEnumerable<ScriptReference> GetScriptReferences()
		{
			ScriptReferenceBuilder scriptReferenceBuilder = new ScriptReferenceBuilder(GetType(), Page.ClientScript);
			return scriptReferenceBuilder.BuildScriptReferences();
		}

		protected override void LoadControlState(object savedState)
		{
			// A null state returns early, so base control state is not loaded either. The pair
			// layout mirrors SaveControlState: First holds the base state and Second holds the row
			// count.
			if (savedState == null)
				return;

			Pair state = (Pair)savedState;
			base.LoadControlState(state.First);
			lastRequestGridSize = (int)state.Second;
		}

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			// Events from the column chooser stop here, because returning true ends bubbling, and
			// they become ColumnsChoose. All other events, such as row commands, go to GridView.
			if (source == columnChooser)
			{
				OnColumnsChoose(args);
				return true;
			}

			return base.OnBubbleEvent(source, args);
		}

		protected virtual void OnColumnsChoose(EventArgs args)
		{
			// The current selection is captured before the columns are synchronized and the grid
			// rebinds, so SelectCheckBox_DataBinding can re-check the same items after the rebind.
			bindingContext = new BindingContext(GetSelectedRowsIdentities());
			ColumnChooser.SyncronizeColumnsWithCheckBoxes();
			RequiresDataBinding = true;

			EventHandler handler = (EventHandler)Events[columnsChooseKey];
			if (handler != null)
				handler(this, args);
		}

		protected override void OnDataBinding(EventArgs e)
		{
			// Clearing the map ensures that only rows from the latest binding pass get a
			// serialized data item.
			rows2DataItemsMap.Clear();
			base.OnDataBinding(e);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Binding is forced when the page finishes loading, which is after postback events
			// have run and before pre-render.
			Page.LoadComplete += Page_LoadComplete;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			EnsureID();
			EnsureScriptManager();

			// Client parameters are attached once per grid: to the visible header row, or
			// otherwise to the first visible data row.
			bool columnParamsInformationInserted = false;

			if (HeaderRow != null && HeaderRow.Visible)
			{
				InsertColumnParametersInformation(HeaderRow);
				columnParamsInformationInserted = true;
			}

			for (int i = 0; i < Rows.Count; ++i)
			{
				GridViewRow row = Rows[i];
				if (! columnParamsInformationInserted && row.Visible)
				{
					InsertColumnParametersInformation(row);
					columnParamsInformationInserted = true;
				}

				object dataItem;
				// Rows rebuilt without binding in this request have no map entry and get no
				// dataSource expando.
				if (rows2DataItemsMap.TryGetValue(row, out dataItem))
				{
					ScriptManager.RegisterExpandoAttribute(row, row.ClientID, "dataSource",
						DataItemSerializer.Serialize(dataItem), true);
				}
			}

			// The result cannot be null here, because EnsureScriptManager has already thrown if no
			// ScriptManager is present.
			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
			scriptManager.RegisterScriptControl(this);
		}

		protected override void OnRowDataBound(GridViewRowEventArgs e)
		{
			base.OnRowDataBound(e);

			GridViewRow row = e.Row;
			if (row.RowType == DataControlRowType.DataRow)
			{
				// Header, footer and pager rows are not recorded.
				rows2DataItemsMap[row] = row.DataItem;
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);

			// Descriptors are registered after the markup is written, except at design time.
			if (!DesignMode)
			{
				ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
				scriptManager.RegisterScriptDescriptors(this);
			}
		}

		protected override object SaveControlState()
		{
			// A Pair whose First holds the base state and whose Second holds lastRequestGridSize,
			// as LoadControlState expects.
			Pair state = new Pair(base.SaveControlState(), lastRequestGridSize);
			return state;
		}

		private int CalculateTotalWidthWeight()
		{
			int totalWidthWeight = 0;
			// Example: visible columns with weights 0, 20 and the command column's 1 add up to 10
			// + 20 + 1 = 31.
			foreach (DataControlField column in createdColumns ?? (ICollection)Columns)
			{
				if (column.Visible)
				{
					IGridColumn gridColumn = column as IGridColumn;
					if (gridColumn == null || gridColumn.WidthWeight == 0)
					{
						totalWidthWeight += WidthWeightDefault;
					}
					else
					{
						totalWidthWeight += gridColumn.WidthWeight;
					}
				}
			}
			return totalWidthWeight;
		}

		private void InsertColumnChooser(GridViewRow row)
		{
			bool chooserInserted = false;
			// The scan runs from the last cell backward, so the chooser lands in the last visible
			// field cell and is inserted at most once; nothing is inserted when no chooser is set.
			for (int i = row.Cells.Count - 1; i >= 0; --i)
			{
				DataControlFieldCell dcCell = row.Cells[i] as DataControlFieldCell;
				if (dcCell != null)
				{
					DataControlField field = dcCell.ContainingField;
					if (field.Visible && row.RowType == DataControlRowType.Header && columnChooser != null &&
						!chooserInserted)
					{
						InsertColumnChooser(dcCell);
						chooserInserted = true;
					}
				}
			}
		}

		private void InsertColumnChooser(DataControlFieldCell parentCell)
		{
			// The cell's content is wrapped in a full-width, single-row table: a 99% no-wrap cell
			// holds the original content and a 1% cell holds the chooser.
			Table containerTable = new Table();
			containerTable.Width = new Unit(100, UnitType.Percentage);
			containerTable.CellPadding = 0;
			containerTable.CellSpacing = 0;

			TableRow containerRow = new TableRow();
			containerTable.Rows.Add(containerRow);

			TableCell dataCell = new TableCell();
			containerRow.Cells.Add(dataCell);
			dataCell.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
			dataCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
			dataCell.Width = new Unit(99, UnitType.Percentage);


			TableCell iconCell = new TableCell();
			iconCell.Style.Add(HtmlTextWriterStyle.Padding, "0px");
			iconCell.Width = new Unit(1, UnitType.Percentage);
			containerRow.Cells.Add(iconCell);

			// The header text is turned into a literal control, because a cell with child controls
			// renders those controls instead of its Text.
			if (!String.IsNullOrEmpty(parentCell.Text))
			{
				parentCell.Controls.Add(new LiteralControl(parentCell.Text));
			}

			// The children are copied into a list first, because adding a control to another
			// container removes it from this collection, which would break the enumeration.
			List<Control> cellChilds = new List<Control>();
			foreach (Control control in parentCell.Controls)
			{
				cellChilds.Add(control);
			}
			parentCell.Controls.Clear();

			foreach (Control control in cellChilds)
			{
				dataCell.Controls.Add(control);
			}
			iconCell.Controls.Add(columnChooser);
			parentCell.Controls.Add(containerTable);
		}

		private void InsertColumnParametersInformation(GridViewRow row)
		{
			for (int i = 0; i < row.Cells.Count; ++i)
			{
				DataControlFieldCell cell = row.Cells[i] as DataControlFieldCell;
				// Each visible IGridColumn cell gets its serialized ClientParameters as a
				// columnParams expando; columns returning null are skipped.
				if (cell != null && cell.ContainingField.Visible)
				{
					IGridColumn gridColumn = cell.ContainingField as IGridColumn;
					if (gridColumn != null)
					{
						IDictionary<string, object> clientParams = gridColumn.ClientParameters;
						if (clientParams != null)
							ScriptManager.RegisterExpandoAttribute(cell, cell.ClientID, "columnParams",
								DataItemSerializer.Serialize(clientParams), true);
					}
				}
			}
		}

		private void InsertWidthInformation(GridViewRow row)
		{
			int totalWidthWeight = CalculateTotalWidthWeight();
			for (int i = row.Cells.Count - 1; i >= 0; --i)
			{
				DataControlFieldCell dcCell = row.Cells[i] as DataControlFieldCell;
				if (dcCell != null)
				{
					DataControlField field = dcCell.ContainingField;
					IGridColumn gridColumn = field as IGridColumn;
					if (field.Visible)
					{
						int widthWeight;
						if (gridColumn == null || gridColumn.WidthWeight == 0)
						{
							widthWeight = WidthWeightDefault;
						}
						else
						{
							widthWeight = gridColumn.WidthWeight;
						}
						// Integer division truncates each share. Example: weights 10, 20 and 1 out
						// of 31 give 32%, 64% and 3%, so the total can be less than 100.
						row.Cells[i].Width = new Unit(widthWeight * 100 / totalWidthWeight, UnitType.Percentage);
					}
				}
			}
		}

		private void Page_LoadComplete(object sender, EventArgs e)
		{
			// EnsureDataBound binds only if a rebind is pending. Clearing the flag afterwards
			// stops later EnsureDataBound calls in the same request from binding again.
			EnsureDataBound();
			RequiresDataBinding = false;
		}

		#region Nested types

		/// <summary>
		/// A built-in column that holds select checkboxes and provides means for selective operations.
		/// </summary>
		internal class GridCommandColumn : DataControlField, IGridColumn
		{
			/// <summary>
			/// The lookup ID used by GetSelectedRowsIndexes and GetSelectedRowsIdentities.
			/// </summary>
			public const string SelectCheckBoxID = "SCBox";

			private ScriptGridView parentGrid;

			/// <summary>
			/// The header's aggregate checkbox. It starts checked, and SelectCheckBox_DataBinding
			/// unchecks it for any bound row that is not selected.
			/// </summary>
			private CheckBox aggregateCheckBox;

			public GridCommandColumn()
			{
				ItemStyle.Wrap = false;
			}

			#region IGridColumn Members

			public IDictionary<string, object> ClientParameters
			{
				get
				{
					// The aggregate checkbox ID is included only when the header is shown and the
					// checkbox has been created.
					Dictionary<string, object> clientParams = new Dictionary<string, object>();
					clientParams.Add("type", "Daldalio.Adaxes.GridCommandColumn");

					if (aggregateCheckBox != null && ParentGrid.ShowHeader)
					{
						clientParams.Add("aggregateCheckBoxID", aggregateCheckBox.ClientID);
					}

					return clientParams;
				}
			}

			public bool IsSelective
			{
				get
				{
					return false;
				}
			}

			public string Name
			{
				get
				{
					return String.Empty;
				}
			}

			public string Title
			{
				get
				{
					return String.Empty;
				}
			}

			public int WidthWeight
			{
				get
				{
					// A fixed weight of 1, against the default of 10, keeps this column narrow in
					// the percentage layout.
					return 1;
				}
			}

			[TypeConverter(typeof(StringArrayConverter))]
			public string[] GetRequiredProperties()
			{
				return new string[0];
			}

			#endregion IGridColumn Members

			protected ScriptGridView ParentGrid
			{
				get
				{
					// The cast throws if the column's owning control is not a ScriptGridView.
					if (parentGrid == null)
						parentGrid = (ScriptGridView)Control;
					return parentGrid;
				}
			}

			protected override DataControlField CreateField()
			{
				// Returns a fresh instance of this same type when the field is copied.
				return new GridCommandColumn();
			}

			public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType,
				DataControlRowState rowState, int rowIndex)
			{
				if (cell == null)
					throw new ArgumentNullException("cell");

				base.InitializeCell(cell, cellType, rowState, rowIndex);

				// Header cells get the aggregate checkbox, data cells get a select checkbox, and
				// other cell types get nothing extra.
				if (cellType == DataControlCellType.Header)
				{
					aggregateCheckBox = new CheckBox();
					aggregateCheckBox.ID = "ASCheckBox";
					aggregateCheckBox.Visible = ParentGrid.AutoGenerateSelectCheckBoxes;
					aggregateCheckBox.Checked = true;

					cell.Controls.Add(aggregateCheckBox);
				}
				else if (cellType == DataControlCellType.DataCell)
				{
					CheckBox selectCheckBox = new CheckBox();
					selectCheckBox.ID = SelectCheckBoxID;
					selectCheckBox.Visible = ParentGrid.AutoGenerateSelectCheckBoxes;
					selectCheckBox.DataBinding += SelectCheckBox_DataBinding;
					
					cell.Controls.Add(selectCheckBox);
				}
			}

			private void SelectCheckBox_DataBinding(object sender, EventArgs e)
			{
				CheckBox checkBox = (CheckBox)sender;
				GridViewRow dataRow = checkBox.BindingContainer as GridViewRow;
				if (dataRow == null)
					return;

				// The identity is written into the value attribute; it is read back from there, or
				// from the posted form, by GetSelectedRowsIdentities.
				string dataItemIdentity = ParentGrid.DataItemIdentityConverter.GetIdentificationString(dataRow.DataItem);
				checkBox.InputAttributes["value"] = dataItemIdentity;

				// A row is re-checked only if its identity was captured in the binding context;
				// any other row unchecks the aggregate box. Example: with 3 rows and 2 of them
				// selected, the aggregate ends up unchecked. With no rows, it stays checked.
				if (ParentGrid.bindingContext != null && ParentGrid.bindingContext.IsIdentityInSelected(dataItemIdentity))
				{
					checkBox.Checked = true;
				}
				else if (aggregateCheckBox != null)
				{
					aggregateCheckBox.Checked = false;
				}
			}
		}

		/// <summary>
		/// Incapsulates engine's(<see cref="ScriptGridView"/>) state (such as collection of selected rows ) 
		/// when grid is preparing data items to be inserted in.
		/// </summary>
		private sealed class BindingContext
		{
			/// <summary>
			/// A sorted copy of the identities, so lookups can use binary search.
			/// </summary>
			private string[] selectedRowIdentities;

			/// <summary>
			/// Initializes a new instance of <see cref="BindingContext"/> class
			/// with a specified collection of selected rows identities.
			/// </summary>
			/// <param name="selectedRowIdentities">The collection of selected rows identities to be sorted in invariant order.</param>
			public BindingContext(ICollection<string> selectedRowIdentities)
			{
				// The identities are copied before sorting, so the caller's collection is left as
				// is. The ordinal sort must match the comparer that IsIdentityInSelected uses, or
				// the binary search results are undefined.
				this.selectedRowIdentities = new string[selectedRowIdentities.Count];
				selectedRowIdentities.CopyTo(this.selectedRowIdentities, 0);
				Array.Sort(this.selectedRowIdentities, StringComparer.Ordinal);
			}

			/// <summary>
			/// Determines whether a specified identity was in the set of selected rows.
			/// </summary>
			public bool IsIdentityInSelected(string identity)
			{
				// A non-negative index means the identity was found; duplicate identities do not
				// affect the result.
				return Array.BinarySearch(selectedRowIdentities, identity, StringComparer.Ordinal) >= 0;
			}
		}
		#endregion Nested types
	}
}
