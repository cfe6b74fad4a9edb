/*
 * Renders a selectable list of items as a div that holds an optional header table and an items
 * table, and pairs it with a client script component. All child controls are built inside
 * RenderContents at render time. Column widths come from weights, items may be sorted in place and
 * then grouped by a property, and each item becomes a table row that carries its serialized form
 * in a data attribute. Grouping, sorting and icon settings live in view state and are marked as
 * client properties. The item list comes back from the browser as client state JSON. Subclasses
 * change cell content, group titles, row classes, serialization and callbacks through the virtual
 * members.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ValidationProperty("Value")]
	[ClientScriptComponentType("Daldalio.Adaxes.ListBox")]
	[ClientScriptReference(ScriptFilePath="~/ClientSide/Common/ListBox.js")]
	public class ListBox : ScriptControlBase, IListBox, INamingContainer
	{
		private const string listBoxCssClass = "listBox";
		private const string listBoxGroupedCssClass = "listBox-grouped";
		private const string listBoxShowIconsCssClass = "listBox-showIcons";

		private const string headerContainerCssClass = "listBox-header-container";
		private const string itemsContainerCssClass = "listBox-items-container";
		private const string headerTableCssClass = "listBox-header-table";
		private const string itemsTableCssClass = "listBox-items-table";
		private const string groupNameRowCssClass = "listBox-groupNameRow";
		private const string firstColumnCssClass = "listBox-firstColumn";
		private const string itemCssClass = "listBox-item";
		private const string disabledItemCssClass = "listBox-item-disabled";
		private const string selectedItemCssClass = "listBox-item-selected";
		private const string columnSizeRowCssClass = "listBox-columnWidthRow";
		private const string emptyListMessageCssClass = "listBox-emptyListMessage";
		private const string emptyListPanelCssClass = "listBox-emptyListPanel";
		private const string loadingPanelCssClass = "listBox-loadingPanel";

		private const string dataAttributeValue = "data-value";
		private const string dataAttributeColumnName = "data-colName";

		protected const string NameColumnName = "name";

		/// <summary>
		/// Pixels taken off the control's Width before the rest is split among the columns.
		/// </summary>
		private const int scrollWidth = 18;

		private Panel emptyListMessagePanel;

		private Label emptyListMessageLabel;

		/// <summary>
		/// Items to render, filled by callers or by LoadClientState. When SortBy is set they are
		/// reordered in place during rendering.
		/// </summary>
		private List<ListBoxItem> items = new List<ListBoxItem>();

		/// <summary>
		/// Column definitions in display order. The constructor always seeds a column named
		/// NameColumnName, and ItemNameColumnTitle and the icon logic depend on it.
		/// </summary>
		private List<ListBoxColumn> columns  = new List<ListBoxColumn>();

		public ListBox()
		{
			EnabledClientState = true;			
			// Default name column with an empty title and width weight 1. If it is removed from
			// Columns, ItemNameColumnTitle throws.
			ListBoxColumn col = new ListBoxColumn(NameColumnName, string.Empty, 1);			
			columns.Add(col);
		}

		#region public properties

		public IList<ListBoxItem> Items
		{
			get
			{
				return items;
			}
		}

		public IList<ListBoxColumn> Columns
		{
			get
			{
				return columns;
			}	
		}		

		/// <summary>
		/// Title of the name column. Both accessors throw InvalidOperationException when Columns
		/// holds no column named NameColumnName.
		/// </summary>
		public string ItemNameColumnTitle
		{
			get
			{
				ListBoxColumn nameColumn = NameColumn;
				if (nameColumn == null)
				{
					throw new InvalidOperationException();
				}

				return nameColumn.Title;
			}
			set
			{
				ListBoxColumn nameColumn = NameColumn;
				if (nameColumn == null)
				{
					throw new InvalidOperationException();
				}

				nameColumn.Title = value;
			}
		}

		/// <summary>
		/// Name of the item property used to split items into groups; empty means no grouping. The
		/// column with exactly this name (ordinal match) is left out of the header, the size row
		/// and the item rows.
		/// </summary>
		[ClientPropertyName("groupBy")]
		[ClientProperty]
		public string GroupBy
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("GroupBy", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("GroupBy", value);
			}
		}

		/// <summary>
		/// Name of the item property to sort by before rendering. Empty leaves Items in their
		/// current order.
		/// </summary>
		[ClientPropertyName("sortBy")]
		[ClientProperty]
		public string SortBy
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("SortBy", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("SortBy", value);
			}
		}

		/// <summary>
		/// When false, the header table is skipped; the items table is rendered either way.
		/// </summary>
		public bool ShowHeader
		{
			get
			{
				return this.ViewStateAccessor.GetValue<bool>("ShowHeader", false);
			}

			set
			{
				this.ViewStateAccessor.SetValue<bool>("ShowHeader", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("sortingMode")]		
		public SortDirection SortingMode
		{
			get
			{
				return ViewStateAccessor.GetValue<SortDirection>("SortingMode", SortDirection.Ascending);
			}

			set
			{
				ViewStateAccessor.SetValue<SortDirection>("SortingMode", value);
			}
		}

		[ClientPropertyName("showIcons")]
		[ClientProperty]
		public bool ShowIcons
		{		
			get
			{
				return ViewStateAccessor.GetValue<bool>("ShowIcons", false);
			}

			set
			{
				ViewStateAccessor.SetValue<bool>("ShowIcons", value);
			}		
		}
				
		[ClientProperty]
		[ClientPropertyName("allowMultipleSelection")]
		public bool AllowMultipleSelection
		{
			get
			{
				return ViewStateAccessor.GetValue<bool>("AllowMultipleSelection", false);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("AllowMultipleSelection", value);
			}
		}

		#endregion

		#region protected properties

		protected ListBoxColumn NameColumn
		{
			get
			{
				return GetColumnByName(NameColumnName);
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		protected override bool IsClientSideInjectionEnabled
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region protected methods

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			// Root class list: listBox, then listBox-grouped when GroupBy is set, then
			// inline-block, then whatever the base adds.
			HtmlUtils.AddCssClass(cssClassBuilder, listBoxCssClass);
			if (!string.IsNullOrEmpty(GroupBy))
			{
				HtmlUtils.AddCssClass(cssClassBuilder, listBoxGroupedCssClass);
			}
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
			base.BuildCssClass(cssClassBuilder);
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Marks the root as an ARIA listbox. It gets a tabindex only when enabled, and
			// returning false from onselectstart blocks text selection inside it.
			Attributes.Add("role", "listbox");
			if (Enabled)
			{
				Attributes.Add("tabindex", "0");
			}
			Attributes.Add("onselectstart", "return false;");
			
			base.RenderBeginTag(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Weights are summed over visible columns only, so the hidden GroupBy column takes no
			// share. Example: weights name=1 and mail=2 with Width 318 leave 300 usable pixels, so
			// name gets 100 and mail 200.
			int weightSum = 0;
			foreach (ListBoxColumn col in columns)
			{
				if (!StringComparer.Ordinal.Equals(col.Name,GroupBy))
				{
					weightSum += col.ColumnWidthWeight;
				}
			}
			double factor;
			// Every column gets a width, including the hidden one. A negative result, as when
			// Width is unset and its value is 0, is clamped to 0.
			foreach (ListBoxColumn col in columns)
			{
                factor = (double)col.ColumnWidthWeight / (double)weightSum;
				col.ColumnWidth = Math.Max(0, (int)(factor * (Width.Value - scrollWidth)));
			}

			if (ShowHeader)
			{
				Panel headerContainerPanel = new Panel();
				Controls.Add(headerContainerPanel);
				headerContainerPanel.CssClass = headerContainerCssClass;
				headerContainerPanel.Width = Width;

				Table headerTable = new Table();
				headerContainerPanel.Controls.Add(headerTable);
				FillHeaderTable(headerTable);
				headerTable.CssClass = headerTableCssClass;
			}

			// The items container is always rendered, with listBox-showIcons added when icons are
			// on.
			Panel itemsContainerPanel = new Panel();
			Controls.Add(itemsContainerPanel);
			StringBuilder sb = new StringBuilder();
			HtmlUtils.AddCssClass(sb, itemsContainerCssClass);
			if (ShowIcons)
			{
				HtmlUtils.AddCssClass(sb, listBoxShowIconsCssClass);
			}
			itemsContainerPanel.CssClass = sb.ToString();
			itemsContainerPanel.Width = Width;

			Table itemsTable = new Table();
			itemsContainerPanel.Controls.Add(itemsTable);
			itemsTable.CssClass = itemsTableCssClass;
			// The first row of the items table only fixes column widths; group and item rows
			// follow it.
			CreateSizeRow(itemsTable);

			// Sorting runs before grouping and reorders Items itself, so each group keeps the
			// sorted order of its members.
			if (!string.IsNullOrEmpty(SortBy))
			{
				SortItems(SortBy, SortingMode);
			}

			if (!string.IsNullOrEmpty(GroupBy))
			{
				SortedDictionary<string, List<ListBoxItem>> groupedContent = GroupItems(GroupBy);
				FillGroupedContent(itemsTable, groupedContent);
			}
			else
			{
				AddItemsToTable(itemsTable, items);
			}

			// The empty-list panel exists only after EmptyListMessage has been set once, and it
			// starts hidden.
			if (emptyListMessageLabel != null)
			{
				itemsContainerPanel.Controls.Add(emptyListMessagePanel);
			}

			// A hidden loading panel with the fixed ID LPanel is added after the items container.
			LoadingPanel panel = new LoadingPanel();
			panel.ID = "LPanel";
			Controls.Add(panel);
			panel.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
			panel.CssClass = loadingPanelCssClass + " loadingPanel";

			// The child controls added above are created anew on every render and written out
			// here.
			base.RenderContents(writer);
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// The client receives the column names in Columns order, including the GroupBy column.
			int count = columns.Count;
			string[] names = new string[count];
			for (int i = 0; i < count; i++)
			{
				names[i] = columns[i].Name;
			}
			descriptor.AddProperty("columns", names);

			// Callback data is sent only when a subclass supplies a handler key. The base class
			// returns null, so a plain ListBox sends none.
			if (!string.IsNullOrEmpty(CallbackRequestHandlerKey))
			{
				descriptor.AddProperty("callbackRequestHandlerKey", CallbackRequestHandlerKey);
				descriptor.AddProperty("callbackOperationName", CallbackOperationName);

				var callbackArguments = new Dictionary<string, object>(StringComparer.Ordinal);

				AddCallbackOperationArguments(callbackArguments);

				descriptor.AddProperty("callbackOprationArguments", callbackArguments);
			}

			// The enabled property is written only when the control is disabled.
			if (!IsEnabled)
			{
				descriptor.AddProperty("enabled", false);
			}
		}

		/// <summary>
		/// Client state is a JSON array of ListBoxItem. Its entries are appended after any items
		/// already in Items.
		/// </summary>
		protected override void LoadClientState(string source)
		{
			ListBoxItem[] itemArray = JavaScriptUtils.Deserialize<ListBoxItem[]>(source);
			foreach (ListBoxItem item in itemArray)
			{
				Items.Add(item);
			}
		}

		#endregion

		/// <summary>
		/// Setting this builds, on first use, a hidden panel that holds the message label. Until
		/// then the getter returns an empty string, and RenderContents adds the panel only when it
		/// exists.
		/// </summary>
		public string EmptyListMessage
		{
			get
			{
				if (emptyListMessageLabel == null)
				{
					return string.Empty;
				}

				return emptyListMessageLabel.Text;
			}
			set
			{
				if (emptyListMessageLabel == null)
				{
					emptyListMessagePanel = new Panel();
					emptyListMessagePanel.ID = "emptyListPanel";

					emptyListMessageLabel = new Label();
					emptyListMessageLabel.ID = "emptyListLabel";

					emptyListMessageLabel.CssClass = emptyListMessageCssClass;
					emptyListMessagePanel.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");

					emptyListMessagePanel.Controls.Add(emptyListMessageLabel);
					emptyListMessagePanel.CssClass = emptyListPanelCssClass;
				}

				emptyListMessageLabel.Text = value;
			}
		}

		#region IListBox members

		/// <summary>
		/// The explicit IControl events forward to the matching events of the control itself.
		/// </summary>
		event EventHandler IControl.Init
		{
			add
			{
				Init += value;
			}
			remove
			{
				Init -= value;
			}
		}

		event EventHandler IControl.Load
		{
			add
			{
				Load += value;
			}
			remove
			{
				Load -= value;
			}
		}

		event EventHandler IControl.PreRender
		{
			add
			{
				PreRender += value;
			}
			remove
			{
				PreRender -= value;
			}
		}

		public string Value
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Callback hooks. The operation name and arguments are used only when this key is
		/// non-null.
		/// </summary>
		protected virtual string CallbackRequestHandlerKey
		{
			get
			{
				return null;
			}
		}

		protected virtual string CallbackOperationName
		{
			get
			{
				return null;
			}
		}

		protected virtual void AddCallbackOperationArguments(IDictionary<string, object> arguments)
		{				
		}

		#endregion

		#region helper methods

		private void FillHeaderTable(Table headerTable)
		{			
			TableHeaderRow headerRow = new TableHeaderRow();
			FillHeaderRow(headerRow);
			headerTable.Rows.Add(headerRow);	
		}

		/// <summary>
		/// Adds one header cell per visible column, sized to the computed width and tagged with the
		/// column name in data-colName, as the size and item cells are.
		/// </summary>
		private void FillHeaderRow(System.Web.UI.WebControls.TableRow headerRow)
		{
			foreach (ListBoxColumn col in columns)
			{
				// group by property must not be visible
				if (!StringComparer.Ordinal.Equals(col.Name, GroupBy))
				{
					TableHeaderCell headerCell = new TableHeaderCell();
					headerRow.Cells.Add(headerCell);
					Panel cellContainerPanel = new Panel();
					headerCell.Controls.Add(cellContainerPanel);
					cellContainerPanel.Width = col.ColumnWidth;
					cellContainerPanel.Attributes.Add(dataAttributeColumnName, col.Name);
					cellContainerPanel.ToolTip = col.Title;

					Label label = new Label();
					cellContainerPanel.Controls.Add(label);
					label.Text = col.Title;					
				}
			}
		}
				
		/// <summary>
		/// Table cell whose content goes into an inner Panel that is created and added to the cell
		/// in the constructor. Assigning Container through the setter does not add the new panel to
		/// the cell.
		/// </summary>
		protected class ListBoxTableCell : TableCell
		{
			private Panel container;
			
			public ListBoxTableCell()
			{
				container = new Panel();
				Controls.Add(container);
			}

			public Panel Container
			{
				get
				{
					return container;
				}
				set
				{
					container = value;
				}
			}
		}

		/// <summary>
		/// Linear ordinal search of Columns that returns the first column with that name, or null.
		/// </summary>
		protected ListBoxColumn GetColumnByName(string colName)
		{
			foreach(ListBoxColumn col in columns)
			{
				if (StringComparer.Ordinal.Equals(col.Name,colName))
				{					
					return col;
				}
			}

			return null;
		}				

		/// <summary>
		/// Orders items by the string form of one property, compared ordinally. A missing or null
		/// value counts as empty.
		/// </summary>
		private class ListItemComparer : Comparer<ListBoxItem>
		{
			private string sortBy;

			private SortDirection sortMode;

			public ListItemComparer(string sortBy, SortDirection sortMode)
			{				
				this.sortBy = sortBy;
				this.sortMode = sortMode;
			}

			public override int Compare(ListBoxItem x, ListBoxItem y)
			{
				if (x == null)
				{
					throw new ArgumentNullException("x");
				}

				if (y == null)
				{
					throw new ArgumentNullException("y");
				}

				object xPropertyValue;
				object yPropertyValue;
				string xPropertyString = string.Empty;
				string yPropertyString = string.Empty;
					
				x.Properties.TryGetValue(sortBy, out xPropertyValue);
				y.Properties.TryGetValue(sortBy, out yPropertyValue);					
									
				if (xPropertyValue != null)
				{
					xPropertyString = xPropertyValue.ToString();
				}
				if (yPropertyValue != null)
				{
					yPropertyString = yPropertyValue.ToString();
				}

				int comparison = string.CompareOrdinal(xPropertyString, yPropertyString);

				// Empty values sort after non-empty ones, overriding the ordinal result, and two
				// empty values compare equal. Example: "b" against "" gives -1, so "b" comes
				// first.
				if (string.IsNullOrEmpty(xPropertyString) && !string.IsNullOrEmpty(yPropertyString))
				{
					comparison = 1;
				}
				if (string.IsNullOrEmpty(yPropertyString) && !string.IsNullOrEmpty(xPropertyString))
				{
					comparison = -1;
				}
				// Descending negates the whole result, so empty values move to the front as well.
				if (sortMode == SortDirection.Descending)
				{
					return -comparison;
				}
				else
				{
					return comparison;
				}
			}
		}
		
		private void SortItems(string sort, SortDirection sortMode)
		{			
			ListItemComparer comparer = new ListItemComparer(sort, sortMode);
			// List.Sort is not stable, so items with equal keys may change their relative order.
			items.Sort(comparer);
		}		

		/// <summary>
		/// For each group in the dictionary's key order, writes a title row and then the member
		/// rows.
		/// </summary>
		protected virtual void FillGroupedContent(Table itemsTable, SortedDictionary<string, List<ListBoxItem>> groupedContent)
		{
			if (groupedContent == null)
			{
				return;
			}

			string groupName;

			foreach (KeyValuePair<string, List<ListBoxItem>> kvp in groupedContent)
			{
				groupName = kvp.Key;
				AddGroupTitleRow(itemsTable, groupName);
				AddItemsToTable(itemsTable, kvp.Value);
			}
		}

		private void AddGroupTitleRow(Table itemsTable, string groupName)
		{
			System.Web.UI.WebControls.TableRow groupNameRow = new System.Web.UI.WebControls.TableRow();
			itemsTable.Rows.Add(groupNameRow);
			TableCell titleCell = new TableCell();
			groupNameRow.Cells.Add(titleCell);
			groupNameRow.Attributes.Add("groupName", groupName);
			Label groupLabel = new Label();
			titleCell.Controls.Add(groupLabel);

			string groupDispName = CreateGroupDisplayName(groupName);
			// The label text is HTML-encoded, while the tooltip and the groupName attribute use
			// the raw display name and key.
			groupLabel.Text = HttpUtility.HtmlEncode(groupDispName);
			groupNameRow.CssClass = groupNameRowCssClass;
			titleCell.ToolTip = groupDispName;

			// The title spans all visible columns, which is one fewer when the GroupBy property is
			// itself a column, since that column is hidden.
			if (GetColumnByName(GroupBy) != null)
			{				
				titleCell.ColumnSpan = columns.Count - 1;
			}
			else
			{
				titleCell.ColumnSpan = columns.Count;
			}
		}

		protected virtual string CreateGroupDisplayName(string groupName)
		{
			return groupName;
		}

		private void AddItemsToTable(Table itemsTable, List<ListBoxItem> itemsCollection)
		{
			foreach (ListBoxItem item in itemsCollection)
			{
				AddItemToTable(itemsTable, item);
			}
		}

		private void AddItemToTable(Table itemsTable, ListBoxItem item)
		{
			// Each item row is an ARIA option that holds the serialized item in data-value, with
			// classes from BuildRowCssClass.
			TableRow newRow = new TableRow();
			newRow.Attributes.Add("role", "option");
			itemsTable.Rows.Add(newRow);

			string serialized = SerializeItem(item);

			newRow.Attributes.Add(dataAttributeValue, serialized);

			StringBuilder sb = new StringBuilder();
			BuildRowCssClass(item, sb);
			newRow.CssClass = sb.ToString();

			FillItemRow(item, newRow);
		}

		private void FillItemRow(ListBoxItem item, TableRow newRow)
		{
			bool firstColumn = true;

			foreach (ListBoxColumn col in columns)
			{                
				// group property must not be visible
				if (!StringComparer.Ordinal.Equals(col.Name, GroupBy))
				{
					ListBoxTableCell cell = new ListBoxTableCell();
					newRow.Cells.Add(cell);
					PopulateItemPropertyCell(cell, item, col);

					// The first visible column's inner panel gets listBox-firstColumn. When the
					// item has a Description, it becomes the cell tooltip and replaces the value
					// tooltip set by PopulatePropertyValue.
					if (firstColumn)
					{
						if (!string.IsNullOrEmpty(item.Description))
						{
							cell.ToolTip = item.Description;
						}
						cell.Container.CssClass = firstColumnCssClass;
						firstColumn = false;
					}
				}
			}
		}

		private void PopulateItemPropertyCell(ListBoxTableCell cell, ListBoxItem item, ListBoxColumn column)
		{
			cell.Container.Attributes.Add(dataAttributeColumnName, column.Name);							
			cell.Container.Width = column.ColumnWidth;
			
			// Icons appear only in the name column, placed before the value.
			if (StringComparer.Ordinal.Equals(column.Name, NameColumnName))
			{
				if (ShowIcons)
				{
					Image icon = new Image();
					icon.ImageUrl = item.IconPath;					
					cell.Container.Controls.Add(icon);
				}
			}

			PopulatePropertyValue(cell, item, column.Name);	
		}

		/// <summary>
		/// An item without the property gets an empty cell. Otherwise the value is shown
		/// HTML-encoded, with the unencoded text as the cell tooltip.
		/// </summary>
		protected virtual void PopulatePropertyValue(ListBoxTableCell cell, ListBoxItem item, string columnName)
		{
			object value;
			if (item.Properties.TryGetValue(columnName, out value))
			{
				string valueString = ConvertValueToString(value);
				Label valueLabel = new Label();
				valueLabel.Text = HttpUtility.HtmlEncode(valueString);
				cell.Container.Controls.Add(valueLabel);
				cell.ToolTip = valueString;
			}
		}

		protected virtual string SerializeItem(ListBoxItem item)
		{
			return JavaScriptUtils.Serialize(item);
		}

		protected virtual void BuildRowCssClass(ListBoxItem item, StringBuilder cssClassBuilder)
		{
			// A null item gets no classes. Otherwise it gets listBox-item, plus the disabled and
			// selected classes as the item's flags require.
			if (item == null)
			{
				return;
			}

			HtmlUtils.AddCssClass(cssClassBuilder, itemCssClass);
			if (!item.Enabled)
			{
				HtmlUtils.AddCssClass(cssClassBuilder, disabledItemCssClass);
			}
			if (item.Selected)
			{
				HtmlUtils.AddCssClass(cssClassBuilder, selectedItemCssClass);
			}
		}

		private void CreateSizeRow(Table contentTable)
		{
			System.Web.UI.WebControls.TableRow columnsWidthRow = new System.Web.UI.WebControls.TableRow();
			contentTable.Rows.Add(columnsWidthRow);
			columnsWidthRow.CssClass = columnSizeRowCssClass;
			foreach (ListBoxColumn col in columns)
			{				
				// group by column must not be visible
				if (!StringComparer.Ordinal.Equals(col.Name, GroupBy))
				{
					TableCell cell = new TableCell();
					columnsWidthRow.Cells.Add(cell);
					Panel cellPanel = new Panel();
					cell.Controls.Add(cellPanel);
					cellPanel.Width = col.ColumnWidth;
					cellPanel.Attributes.Add(dataAttributeColumnName, col.Name);
				}
			}
		}

		/// <summary>
		/// Buckets items by the string form of the property, in their current (possibly sorted)
		/// order. Items that lack the property land in the group keyed by the empty string.
		/// </summary>
		private SortedDictionary<string, List<ListBoxItem>> GroupItems(string propertyForGrouping)
		{
			SortedDictionary<string, List<ListBoxItem>> groupUsers = CreateSortedDictionary();
					
			object propertyValue;
			string groupName;
			
			List<ListBoxItem> usersInGroup;

			foreach (ListBoxItem item in items)
			{
				item.Properties.TryGetValue(propertyForGrouping, out propertyValue);
				groupName = ConvertValueToString(propertyValue);
				
				if (!groupUsers.TryGetValue(groupName, out usersInGroup))
				{
					usersInGroup = new List<ListBoxItem>();
					groupUsers.Add(groupName, usersInGroup);
				}

				usersInGroup.Add(item);
			}	

			return groupUsers;
		}

		/// <summary>
		/// Overriding this to return a dictionary with another key comparer changes the group
		/// order. The default uses the default string comparer.
		/// </summary>
		protected virtual SortedDictionary<string, List<ListBoxItem>> CreateSortedDictionary()
		{
			return new SortedDictionary<string, List<ListBoxItem>>();
		}

		/// <summary>
		/// Null becomes the empty string; any other value uses ToString.
		/// </summary>
		protected static string ConvertValueToString(object value)
		{
			if (value != null)
			{
				return value.ToString();
			}

			return string.Empty;
		}

		#endregion
	}
}
