/*
 * Renders an abstract ASP.NET AJAX grid inside a conditional UpdatePanel. The grid is a table of
 * row data items with a checkbox selection column, a column chooser, operations for selected rows,
 * a paging bar and a pending-operation panel. Loading data is left to a presenter that the
 * subclass creates. OnLoad calls Presenter.LoadControl and registers an async pre-render task that
 * runs the presenter's BeginLoadData and EndLoadData. Child panels bubble CommandEventArgs, and
 * postbacks carry "name:argument" strings; both reach ProcessCommandEvent, which runs a static
 * handler or the CustomCommand event and then marks the grid for update. Paging, sorting, visible
 * columns, per-column state and fetched object types travel in control state, while the pending
 * operation id and per-column client state travel as serialized client state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.ClientSide;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{

    /// <summary>
    /// Subclasses supply the presenter through CreatePresenter and may replace the column
    /// collection, the operation collection or the control-state container. Child controls are
    /// built lazily, so most properties that reach into a child panel call EnsureChildControls
    /// first.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/GridView.js")]
    [RequiredScript(typeof(RollupButton))]
    [RequiredScript(typeof(BalloonExtender))]
    [ClientScriptComponentType("Daldalio.Adaxes.GridView")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class GridView : ScriptControlBase, IGridView, INamingContainer, IPostBackEventHandler, IQueryStringStateClient
    {
        #region Private Types

        /// <summary>
        /// Represents the control state of the grid.
        /// </summary>
        [Serializable]
        internal class GridViewControlState
        {
            /// <summary>
            /// Serializable snapshot written by SaveControlState and read back by LoadControlState.
            /// Each field mirrors one piece of grid state that must survive a postback.
            /// VisibleColumnNames lists only selective columns, and ColumnsState stays null when no
            /// visible column returned any state.
            /// </summary>
            private object baseControlState;
            private string[] fetchedObjectTypes;
            private PageRange pagesToDisplay;
            private GridViewSortOptions sortingOptions;
            /// <summary>
            /// Keyed by column name. Each value is whatever that column's SaveControlState
            /// returned, and it is handed back unchanged to the same column's LoadControlState on
            /// the next postback.
            /// </summary>
            private Dictionary<string, object> columnsState;
            private string[] visibleColumnNames;
            private int pageSize;

            public object BaseControlState
            {
                get { return this.baseControlState; }
                set { this.baseControlState = value; }
            }

            public string[] FetchedObjectTypes
            {
                get { return this.fetchedObjectTypes; }
                set { this.fetchedObjectTypes = value; }
            }


            public PageRange PagesToDisplay
            {
                get { return this.pagesToDisplay; }
                set { this.pagesToDisplay = value; }
            }

            public int PageSize
            {
                get { return this.pageSize; }
                set { this.pageSize = value; }
            }

            public GridViewSortOptions SortingOptions
            {
                get { return this.sortingOptions; }
                set { this.sortingOptions = value; }
            }

            public Dictionary<string, object> ColumnsState
            {
                get { return this.columnsState; }
                set { this.columnsState = value; }
            }

            public string[] VisibleColumnNames
            {
                get { return this.visibleColumnNames; }
                set { this.visibleColumnNames = value; }
            }
        }

        /// <summary>
        /// Script component hosted inside the UpdatePanel. The grid's own descriptor passes only
        /// this container's client id. The container itself carries the per-render data: column
        /// descriptors, operation descriptors, the optional cancel-button id and the serialized row
        /// items.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.ClientPropertiesContainer")]
        private class ClientPropertiesContainer : ScriptComponentBase
        {
            /// <summary>
            /// The owning grid. The container reads the grid's private contentPanel and
            /// pendingPanel fields directly, so it can only build its descriptor after the grid has
            /// created its child controls.
            /// </summary>
            private GridView gridView;

            public ClientPropertiesContainer(GridView gridView)
            {
                this.gridView = gridView;
            }

            protected override void BuildScriptDescriptor(
                ScriptComponentDescriptor descriptor
                )
            {
                if (descriptor == null)
                {
                    throw new ArgumentNullException("descriptor");
                }

                base.BuildScriptDescriptor(descriptor);
                // The cancel-button id is added only while the button is visible. When the pending
                // panel has no visible button, the client gets no cancelRollupButtonId property at
                // all.
                if (this.gridView.pendingPanel.CancelRollupBtn.Visible)
                {
                    descriptor.AddProperty(
                        "cancelRollupButtonId",
                        this.gridView.pendingPanel.CancelRollupBtn.ClientID
                        );
                }

                descriptor.AddProperty(
                    "columnDescriptors",
                    CreateVisibleColumnsScriptDescriptors()
                    );
                // Operation descriptors are sent only when the operations panel is server-visible.
                // DisplaySelectedRowOperations and MakeForPrintView toggle that visibility.
                if (this.gridView.contentPanel.NonEmptyContentPanel.OperationsPanel.Visible)
                {
                    descriptor.AddProperty(
                        "operationDescriptors",
                        CreateGridOperationDescriptors()
                        );
                }

                // Row items are read back from the rows already built in the data table, not from
                // the data source. A header row yields a null entry at index 0, so the array lines
                // up index for index with the table rows.
                GridViewRowDataItem[] dataItems = this.gridView.contentPanel.NonEmptyContentPanel.GetRowDataItems();
                // The converter is built with the grid's FieldsSerializedToClientSide names and
                // controls how each row item is written. The result is passed to the descriptor as
                // one JSON string.
                GridViewRowDataItemScriptConverter converter =
                    new GridViewRowDataItemScriptConverter(gridView.FieldsSerializedToClientSide);
                JavaScriptConverter[] converters = new JavaScriptConverter[] { converter };
                string serializedItems = JavaScriptUtils.Serialize(dataItems, null, converters);

                descriptor.AddProperty(
                    "rowDataItems",
                    serializedItems
                    );
            }

            /// <summary>
            /// Builds one descriptor per visible column, in GetVisibleColumns order. BindDataRows
            /// builds cells from the same method, so when visibility has not changed in between,
            /// descriptor i describes cell i of each row.
            /// </summary>
            private ScriptClassDescriptor[] CreateVisibleColumnsScriptDescriptors()
            {
                IList<GridViewColumn> visibleColumn = gridView.Columns.GetVisibleColumns();
                ScriptClassDescriptor[] result = new ScriptClassDescriptor[visibleColumn.Count];
                for (int i = 0; i < visibleColumn.Count; i++)
                {
                    result[i] = visibleColumn[i].BuildScriptDescriptor();
                }

                return result;
            }

            /// <summary>
            /// Hidden operations are skipped, so the array can be shorter than
            /// SelectedRowOperations. The list's initial capacity is only a sizing hint based on
            /// the full count.
            /// </summary>
            private ScriptClassDescriptor[] CreateGridOperationDescriptors()
            {
                List<ScriptClassDescriptor> result = new List<ScriptClassDescriptor>(gridView.SelectedRowOperations.Count);
                for (int i = 0; i < gridView.SelectedRowOperations.Count; i++)
                {
                    GridViewSelectedRowOperation item = gridView.SelectedRowOperations[i];
                    if (item.Visible)
                    {
                        result.Add(item.BuildScriptDescriptor());
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Checkbox column that tracks row selection across pages. Selection is rebuilt on each
        /// postback from three sources: the checkboxes posted in the form, the off-page keys kept
        /// in control state, and a two-item client state made of the all-selected flag and a count.
        /// Render-time marking keeps the map's true and false values current.
        /// </summary>
        private class GridViewSelectRowColumn : GridViewColumn, IGridViewSelectRowColumn
        {
            private bool allRowsSelected;
            /// <summary>
            /// Set by LoadClientState when the client reports a count of zero. LoadControlState
            /// then skips the keys restored from control state, so only keys posted as checked in
            /// this request remain selected.
            /// </summary>
            private bool lastKnownSelectedObjectKeysMustBeIgnored;
            /// <summary>
            /// Maps a row key to a flag. True marks a selected key whose row was rendered on the
            /// current page (set in PopulateCell or SaveClientState). False marks a selected key
            /// whose row is not rendered. Created lazily with ordinal comparison.
            /// </summary>
            private Dictionary<string, bool> selectedRowKeys;

            #region Constructors

            /// <summary>
            /// Not selective, so the column chooser never offers it and SaveControlState never
            /// lists it among visible column names. WidthWeight 1 still counts in the width split
            /// done by InsertCellWidthInFirstRow.
            /// </summary>
            public GridViewSelectRowColumn()
            {
                IsSelective = false;
                Visible = true;
                Name = "SelectRow";
                WidthWeight = 1;
            }

            #endregion Constructors

            #region Implementation of IGridViewSelectRowColumn

            /// <summary>
            /// Gets the collection of keys of all selected rows.
            /// </summary>
            ICollection<string> IGridViewSelectRowColumn.SelectedRowKeys
            {
                // Exposes every key in the map, both those on the current page and those marked
                // false. A count taken here therefore includes selected rows on other pages.
                get { return SelectedRowKeys.Keys; }
            }

            public bool AllRowsSelected
            {
                get { return allRowsSelected; }
            }

            /// <summary>
            /// Clears both the individual keys and the all-selected flag. The next SaveControlState
            /// returns null, and the next SaveClientState reports false and zero.
            /// </summary>
            public void ClearSelection()
            {
                SelectedRowKeys.Clear();
                this.allRowsSelected = false;
            }
            #endregion Implementation of IGridViewSelectRowColumn

            protected override string ScriptTypeName
            {
                get { return "Daldalio.Adaxes.SelectRowColumn"; }
            }

            protected override ReadOnlyCollection<string> SortFieldNames
            {
                get { return EmptySortFieldNames; }
            }

            /// <summary>
            /// Runs before each bind, ahead of GetVisibleColumns. The column hides itself when no
            /// selected-row operation is visible. The method only ever sets Visible to false, so it
            /// never re-shows a column that was hidden for another reason.
            /// </summary>
            public override void PrepareDataBinding()
            {
                base.PrepareDataBinding();

                bool visibilityFlag = true;
                foreach (GridViewSelectedRowOperation operation in this.ParentGridView.SelectedRowOperations)
                {
                    if (operation.Visible)
                    {
                        visibilityFlag = false;
                    }
                }

                if (visibilityFlag)
                {
                    Visible = false;
                }
            }

            /// <summary>
            /// The header checkbox is a server CheckBox that is checked only when the all-selected
            /// flag is set. A partial selection leaves it unchecked.
            /// </summary>
            public override void PopulateHeaderCell(
                TableHeaderCell cell
                )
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
            /// Writes a raw input element so that every row uses the same CheckBoxName. Checked
            /// rows then post as one multi-valued form field, which LoadControlState reads with
            /// Form.GetValues. The key is HTML-encoded into the value attribute.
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

                bool isChecked = false;

                // The all-selected flag overrides the key map. When it is not set, a key found in
                // the map is checked and flipped to true, which records that its row is on the
                // rendered page.
                if (AllRowsSelected)
                {
                    isChecked = true;
                }
                else if (SelectedRowKeys.ContainsKey(dataItem.Key))
                {
                    isChecked = true;
                    SelectedRowKeys[dataItem.Key] = true;
                }

                LiteralControl checkbox = new LiteralControl(
                    string.Format(CultureInfo.InvariantCulture,
                    "<input type=\"checkbox\" name=\"{0}\" value=\"{1}\" {2}>",
                    CheckBoxName, HttpUtility.HtmlEncode(dataItem.Key), isChecked ? "checked" : string.Empty
                ));

                cell.Controls.Add(checkbox);

                // PopulateDataRow adds the cell to its row before calling PopulateCell, so
                // cell.Parent is the data row here. Checked rows get the grid's HighlightCssClass
                // appended, unless that class is empty.
                if (isChecked)
                {
                    TableRow viableRow = (TableRow)cell.Parent;
                    if (viableRow != null &&
                        !string.IsNullOrEmpty(ParentGridView.HighlightCssClass))
                    {
                        viableRow.CssClass = HtmlUtils.AddCssClass(
                            viableRow.CssClass, ParentGridView.HighlightCssClass);
                    }
                }
            }

            protected override IList<string> GetRequiredFieldNames()
            {
                return requredFields;
            }

            #region Client-side Support

            /// <summary>
            /// Expects a list whose first item is the all-selected flag and whose second is an int
            /// count. Anything that is not an IList is ignored. A count of zero makes
            /// LoadControlState discard the keys restored from control state.
            /// </summary>
            public override void LoadClientState(object clientState)
            {
                IList valuesList = clientState as IList;
                if (valuesList == null)
                {
                    return;
                }

                this.allRowsSelected = (bool)valuesList[0];
                int selectedCount = (int)valuesList[1];
                if (selectedCount == 0)
                {
                    this.lastKnownSelectedObjectKeysMustBeIgnored = true;
                }
            }

            /// <summary>
            /// Recalculates the true and false flags only on the first request or when the grid
            /// will be re-rendered. On an async postback that leaves the grid untouched, the flags
            /// set earlier in this request stay as they are.
            /// </summary>
            public override object SaveClientState()
            {
                #region Optimization

                // when first time loaded
                if (!ParentGridView.Page.IsPostBack ||
                    // or when post back is processed
                    ParentGridView.MustBeUpdated)
                {
                    // reset unchecked rows to detect new unchecked rows
                    string[] rowKeys = new string[SelectedRowKeys.Keys.Count];
                    // The keys are copied to an array first, because assigning through the indexer
                    // while enumerating the dictionary's Keys would invalidate the enumerator.
                    SelectedRowKeys.Keys.CopyTo(rowKeys, 0);
                    // Example: the map holds {a:true, b:false} and the rendered rows are a and c.
                    // The reset gives {a:false, b:false}. Row a is found in the map, so it becomes
                    // {a:true, b:false}. Row c is ignored because it was never selected.
                    foreach (string rowKey in rowKeys)
                    {
                        SelectedRowKeys[rowKey] = false;
                    }
                    // mark checked rows
                    foreach (TableRow viableRow in ParentGridView.contentPanel.NonEmptyContentPanel.DataTable.Rows)
                    {
                        GridViewDataRow dataRow = viableRow as GridViewDataRow;
                        if (dataRow != null &&
                            SelectedRowKeys.ContainsKey(dataRow.DataItem.Key))
                        {
                            SelectedRowKeys[dataRow.DataItem.Key] = true;
                        }
                    }
                }

                #endregion Optimization

                #region Find checked and unchecked rows

                // Counts the selected keys whose rows are not on the rendered page. With {a:true,
                // b:false} the count is 1, and the method returns [false, 1].
                int countUnchecked = 0;
                foreach (KeyValuePair<string, bool> pair in SelectedRowKeys)
                {
                    if (!pair.Value)
                    {
                        ++countUnchecked;
                    }
                }

                #endregion Find checked and unchecked rows

                return new object[] {
                        this.allRowsSelected,
                        countUnchecked
                    };
            }

            /// <summary>
            /// Rebuilds the key map for this postback. Example: saved state is {a:true, b:false}
            /// and the posted checkboxes are [c]. The result is {c:true, b:false}. Key a is dropped
            /// because it was on the page but no longer posted as checked. Key b is kept because
            /// only entries saved as false are restored.
            /// </summary>
            public override void LoadControlState(object controlState)
            {
                // When the all-selected flag is already set, individual keys are meaningless. The
                // map is emptied and neither the form nor the saved state is read.
                if (AllRowsSelected)
                {
                    this.SelectedRowKeys.Clear();
                    return;
                }

                // GetValues returns null when no row checkbox was checked. In that case only the
                // restored off-page keys can remain.
                string[] currentSelectedRowKeys = ParentGridView.Context.Request.Form.GetValues(CheckBoxName);
                if (currentSelectedRowKeys != null)
                {
                    foreach (string key in currentSelectedRowKeys)
                    {
                        if (!SelectedRowKeys.ContainsKey(key))
                        {
                            SelectedRowKeys.Add(key, true);
                        }
                    }
                }

                if (!lastKnownSelectedObjectKeysMustBeIgnored && controlState != null)
                {
                    Dictionary<string, bool> restored = (Dictionary<string, bool>)controlState;
                    foreach (KeyValuePair<string, bool> pair in restored)
                    {
                        if (!pair.Value && !SelectedRowKeys.ContainsKey(pair.Key))
                        {
                            SelectedRowKeys.Add(pair.Key, false);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns null when nothing is selected or everything is selected, so the grid stores
            /// no entry for this column. Otherwise it returns the live dictionary, with both true
            /// and false entries.
            /// </summary>
            public override object SaveControlState()
            {
                if (selectedRowKeys == null || selectedRowKeys.Count == 0 || AllRowsSelected)
                {
                    return null;
                }
                else
                {
                    return selectedRowKeys;
                }
            }

            #endregion Client-side Support

            #region Export support

            protected override string ExportFieldName
            {
                get { return null; }
            }

            #endregion Export support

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

            /// <summary>
            /// Built from the grid's UniqueID, so two grids on one page post their row checkboxes
            /// under different form names.
            /// </summary>
            private string CheckBoxName
            {
                get { return ParentGridView.UniqueID + "$SObjs"; }
            }

            private static StringComparer ComparerForKeys
            {
                get { return StringComparer.Ordinal; }
            }

            private static readonly string[] requredFields = new string[0];
        }

        /// <summary>
        /// Rollup button that lists one checkbox per selective column of ParentGrid. Either the OK
        /// button or a client postback aimed at this control raises ColumnChoose. The non-empty
        /// content panel bubbles that up as the column-choose command, and the grid's handler reads
        /// the checked names back from the posted form.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.GridViewColumnChooser")]
        private sealed class GridViewColumnChooser : RollupButton, IPostBackEventHandler
        {
            private const string cssClass = "grid-columnChooser";

            private Panel checkBoxesPanel;
            private Button okButton;
            private HtmlInputButton cancelButton;

            private GridView parentGrid;
            /// <summary>
            /// Created on first use from ParentGrid's columns. ParentGrid must be set before then,
            /// or CreateCheckBoxes throws.
            /// </summary>
            private List<CheckBox> checkBoxes;
            #region Events

            private static readonly object columnChooseKey = new object();
            public event EventHandler ColumnChoose
            {
                add
                {
                    Events.AddHandler(columnChooseKey, value);
                }
                remove
                {
                    Events.RemoveHandler(columnChooseKey, value);
                }
            }

            #endregion Events

            #region Implementation of IPostBackEventHandler

            /// <summary>
            /// The event argument is ignored. Any postback aimed at this control means the user
            /// confirmed a column choice.
            /// </summary>
            public void RaisePostBackEvent(string eventArgument)
            {
                OnColumnChoose(EventArgs.Empty);
            }

            #endregion Implementation of IPostBackEventHandler

            #region Overrides of CommonControlBase

            /// <summary>
            /// Refreshes each checkbox's text and checked state from the column whose name is
            /// stored in its value attribute, then sorts and re-adds them. Example: columns Name
            /// (visible), Email (hidden) and City (visible) come out in the order City, Name,
            /// Email.
            /// </summary>
            public override void DataBind()
            {
                base.DataBind();

                foreach (CheckBox checkBox in CheckBoxes)
                {
                    string name = checkBox.InputAttributes["value"];
                    GridViewColumn column = ParentGrid.Columns[name];
                    if (column != null)
                    {
                        checkBox.Text = column.Title;
                        checkBox.Checked = column.Visible;
                    }
                }

                CheckBoxes.Sort(ComparerCheckBoxes);

                // The panel is cleared before re-inserting, so the wrapper panels created in
                // OnLoad are not duplicated next to the sorted ones.
                checkBoxesPanel.Controls.Clear();
                InsertCheckBoxPanels();
            }

            /// <summary>
            /// Adds the checkbox wrappers during Load so the checkboxes are in the control tree on
            /// every request, not only when DataBind runs.
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);

                InsertCheckBoxPanels();
            }

            protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
            {
                if (descriptor == null)
                {
                    throw new ArgumentNullException("descriptor");
                }
                base.BuildScriptDescriptor(descriptor);

                descriptor.AddElementProperty(
                    "checkBoxesPanelElement", checkBoxesPanel.ClientID
                    );
                descriptor.AddElementProperty(
                    "okButton", okButton.ClientID
                    );
                descriptor.AddElementProperty(
                    "cancelButton", cancelButton.ClientID
                    );

                // A postback reference aimed at this control with a null argument. Running it on
                // the client lands in RaisePostBackEvent and raises ColumnChoose.
                descriptor.AddProperty(
                    "submitFormStatement",
                    Page.ClientScript.GetPostBackEventReference(this, null)
                    );
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);

                HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
            }
            #endregion Overrides of CommonControlBase

            #region Overrides of RollupButton

            protected override void PopulateCaptionPanel()
            {
                Image image = new Image();
                image.ImageUrl = "~/Images/" + "columnchooser.icon.png";
                image.Width = new Unit(23, UnitType.Pixel);
                image.Height = new Unit(15, UnitType.Pixel);

                CaptionPanel.Controls.Add(image);
            }

            /// <summary>
            /// Builds the title, the checkbox container and the footer. It must run before
            /// InsertCheckBoxPanels, which adds into checkBoxesPanel. Only OK has a server click
            /// handler; Cancel is a plain HTML input with no server-side event.
            /// </summary>
            protected override void PopulateContentPanel()

            {
                Panel titlePanel = new Panel();
                titlePanel.ID = "titlePanel";
                titlePanel.CssClass = ContentPanelHeaderCssClass;
                titlePanel.Controls.Add(new LiteralControl(Strings.AddRemoveColumn));
                ContentPanel.Controls.Add(titlePanel);

                checkBoxesPanel = new Panel();
                checkBoxesPanel.ID = "CheckBoxesPanel";
                checkBoxesPanel.CssClass = ContentPanelContentCssClass;
                ContentPanel.Controls.Add(checkBoxesPanel);

                Panel footerPanel = new Panel();
                footerPanel.CssClass = ContentPanelFooterCssClass;
                ContentPanel.Controls.Add(footerPanel);

                okButton = new Button();
                okButton.ID = "OkBtn";
                okButton.Text = Strings.Ok;
                okButton.Click += OkButton_Click;
                okButton.CssClass = "button defaultButton";
                footerPanel.Controls.Add(okButton);

                cancelButton = new HtmlInputButton();
                cancelButton.ID = "CancelBtn";
                cancelButton.Value = Strings.Cancel;
                cancelButton.Attributes["class"] = "button";
                footerPanel.Controls.Add(cancelButton);
            }

            #endregion Overrides of RollupButton

            public GridView ParentGrid
            {
                get
                {
                    return parentGrid;
                }
                set
                {
                    parentGrid = value;
                }
            }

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

            /// <summary>
            /// Returns the names of the columns whose checkbox is checked. Each name is read from
            /// the posted form under the checkbox's UniqueID, where the browser sends the value
            /// attribute set in CreateCheckBoxes, which is the column name.
            /// </summary>
            public IList<string> GetVisibleColumnsNames()
            {
                List<string> names = new List<string>();
                if (CheckBoxes != null)
                {
                    for (int i = 0; i < CheckBoxes.Count; i++)
                    {
                        CheckBox checkBox = CheckBoxes[i];
                        if (checkBox.Checked)
                        {
                            string name = Context.Request.Form[checkBox.UniqueID];
                            names.Add(name);
                        }
                    }
                }
                return names;
            }

            /// <summary>
            /// Only selective columns get a checkbox. The column name serves as both the control ID
            /// and the value attribute. When ParentGrid is missing, an InvalidOperationException is
            /// thrown with a message naming the property and this control.
            /// </summary>
            private List<CheckBox> CreateCheckBoxes()
            {
                if (ParentGrid == null)
                {
                    string message = ExceptionHelper.FormatMessage(
                     Strings.RequiredPropertyIsNotSpecifiedTemplate,
                     "ParentGrid", ClientID);
                    throw new InvalidOperationException(message);
                }

                List<CheckBox> boxes = new List<CheckBox>();
                for (int i = 0; i < ParentGrid.Columns.Count; i++)
                {
                    GridViewColumn column = ParentGrid.Columns[i];
                    if (column.IsSelective)
                    {
                        CheckBox box = new CheckBox();
                        box.CssClass = "checkbox";
                        box.ID = column.Name;
                        box.InputAttributes["value"] = column.Name;
                        boxes.Add(box);
                    }
                }

                return boxes;
            }

            /// <summary>
            /// Orders checked boxes before unchecked ones, then orders each group by text using the
            /// current culture.
            /// </summary>
            private static int ComparerCheckBoxes(CheckBox x, CheckBox y)
            {
                if (x.Checked && !y.Checked)
                {
                    return -1;
                }

                if (!x.Checked && y.Checked)
                {
                    return 1;
                }

                return StringComparer.CurrentCulture.Compare(x.Text, y.Text);
            }

            /// <summary>
            /// Wraps each checkbox in its own Panel, in the current order of the list. After
            /// DataBind this is the sorted order.
            /// </summary>
            private void InsertCheckBoxPanels()
            {
                for (int i = 0; i < CheckBoxes.Count; i++)
                {
                    CheckBox box = CheckBoxes[i];
                    Panel boxPanel = new Panel();
                    boxPanel.Controls.Add(box);
                    checkBoxesPanel.Controls.Add(boxPanel);
                }
            }

            /// <summary>
            /// Handlers live in the control's Events list under a private static key. Nothing
            /// happens when no handler is attached.
            /// </summary>
            private void OnColumnChoose(EventArgs args)
            {
                EventHandler handler = Events[columnChooseKey] as EventHandler;
                if (handler != null)
                {
                    handler(this, args);
                }
            }

            private void OkButton_Click(object sender, EventArgs e)
            {
                OnColumnChoose(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Base for the grid's inner panels. The Visible exposed through IGridViewChildPanel goes
        /// through a virtual property. By default that is the server Visible, while several
        /// subclasses route it to ClientVisible instead.
        /// </summary>
        private class GridViewChildPanel : PanelWithoutID, IGridViewChildPanel
        {
            bool IGridViewChildPanel.Visible
            {
                get { return VisibleForGridViewChildPanel; }
                set { VisibleForGridViewChildPanel = value; }
            }

            protected virtual bool VisibleForGridViewChildPanel
            {
                get { return Visible; }
                set { Visible = value; }
            }

            /// <summary>
            /// Walks up the parent chain, stopping at the Page, and returns the first GridView it
            /// finds. It throws InvalidOperationException when the panel is not yet attached under
            /// a grid, so callers must run after the panel is in the tree.
            /// </summary>
            protected GridView FindParentGridView()
            {
                for (Control i = Parent; i != null && !(i is System.Web.UI.Page); i = i.Parent)
                {
                    GridView result = i as GridView;
                    if (result != null)
                    {
                        return result;
                    }
                }

                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Holds three alternative views: empty result, data and not initialized. Through the
        /// interface, the presenter toggles this panel and the empty and non-empty panels by client
        /// visibility rather than server visibility.
        /// </summary>
        private class GridViewContentPanel : GridViewChildPanel, IGridViewContentPanel
        {
            private GridViewEmptyContentPanel emptyContentPanel;
            private GridViewNonEmptyContentPanel nonEmptyContentPanel;
            private GridViewNotInitializedPanel notInitializedPanel;


            protected override void CreateChildControls()
            {
                emptyContentPanel = new GridViewEmptyContentPanel();
                this.Controls.Add(emptyContentPanel);

                nonEmptyContentPanel = new GridViewNonEmptyContentPanel();
                this.Controls.Add(nonEmptyContentPanel);

                notInitializedPanel = new GridViewNotInitializedPanel();
                this.Controls.Add(notInitializedPanel);
            }

            protected override bool VisibleForGridViewChildPanel
            {
                get { return ClientVisible; }
                set { ClientVisible = value; }
            }

            IGridViewChildPanel IGridViewContentPanel.EmptyContentPanel
            {
                get { return EmptyContentPanel; }
            }

            public GridViewEmptyContentPanel EmptyContentPanel
            {
                get
                {
                    EnsureChildControls();
                    return emptyContentPanel;
                }
            }

            IGridViewNonEmptyContentPanel IGridViewContentPanel.NonEmptyContentPanel
            {
                get { return NonEmptyContentPanel; }
            }

            public GridViewNonEmptyContentPanel NonEmptyContentPanel
            {
                get
                {
                    EnsureChildControls();
                    return nonEmptyContentPanel;
                }
            }

            IGridViewChildPanel IGridViewContentPanel.NotInitializedPanel
            {
                get { return NotInitializedPanel; }
            }

            public GridViewNotInitializedPanel NotInitializedPanel
            {
                get
                {
                    EnsureChildControls();
                    return notInitializedPanel;
                }
            }
        }

        /// <summary>
        /// Shows the empty-result message in a paragraph followed by a Refresh link. It starts
        /// client-hidden.
        /// </summary>
        private class GridViewEmptyContentPanel : GridViewChildPanel
        {
            private Label messageLabel;
            private LinkButton refreshLink;

            protected override bool VisibleForGridViewChildPanel
            {
                get { return ClientVisible; }
                set { ClientVisible = value; }
            }

            protected override void CreateChildControls()
            {
                CssClass = emptyContentPanelCssClass;
                ClientVisible = false;

                this.Controls.Add(new LiteralControl("<p>"));

                messageLabel = new Label();
                this.Controls.Add(messageLabel);

                this.Controls.Add(new LiteralControl("</p>"));

                refreshLink = new LinkButton();
                Controls.Add(refreshLink);
                refreshLink.Text = Strings.Refresh;
                refreshLink.Click += RefreshLink_Click;
            }

            public Label MessageLabel
            {
                get
                {
                    EnsureChildControls();
                    return messageLabel;
                }
            }

            /// <summary>
            /// Bubbles a refresh command. GridView.OnBubbleEvent picks it up, RefreshCommandHandler
            /// clears the selection, and ProcessCommandEvent then calls Update.
            /// </summary>
            private void RefreshLink_Click(object sender, EventArgs e)
            {
                CommandEventArgs args = new CommandEventArgs(RefreshCommandName, null);
                RaiseBubbleEvent(sender, args);
            }
        }

        /// <summary>
        /// Shows NotInitializedMessage. Its IGridViewChildPanel visibility uses the server Visible,
        /// unlike the empty and non-empty panels.
        /// </summary>
        private class GridViewNotInitializedPanel : GridViewChildPanel
        {
            private Label label;

            protected override void CreateChildControls()
            {
                CssClass = notInitializedPanelCssClass;

                label = new Label();
                this.Controls.Add(label);
            }

            public Label Label
            {
                get
                {
                    EnsureChildControls();
                    return label;
                }
            }
        }

        /// <summary>
        /// Holds the status and operations bar, the column chooser with the data table, and the
        /// paging panel. It starts client-hidden, and BindDataRows rebuilds the table rows on each
        /// bind.
        /// </summary>
        private class GridViewNonEmptyContentPanel : GridViewChildPanel, IGridViewNonEmptyContentPanel
        {
            private Panel topPanel;
            private GridViewStatusPanel statusPanel;
            private GridViewSelectedRowOperationsPanel operationsPanel;
            private Panel tablePanel;
            private GridViewColumnChooser columnChooser;
            private Table dataTable;
            private GridViewPagingPanel pagingPanel;

            /// <summary>
            /// Rebuilds the table from the data source. Columns must be prepared before the visible
            /// list is taken, the header is optional, and widths are applied last to whichever row
            /// comes first.
            /// </summary>
            public void BindDataRows(IEnumerable<GridViewRowDataItem> dataSource)
            {
                if (dataSource == null)
                {
                    throw new ArgumentNullException("dataSource");
                }

                EnsureChildControls();

                GridView parentGridView = FindParentGridView();

                // Clearing first keeps a second bind in the same request from appending rows after
                // the old ones.
                dataTable.Rows.Clear();
                // PrepareDataBinding can change visibility, as the select-row column does when no
                // operation is visible. It therefore has to run on every column before
                // GetVisibleColumns is called.
                foreach (GridViewColumn column in parentGridView.Columns)
                {
                    column.PrepareDataBinding();
                }
                IList<GridViewColumn> visibleColumns = parentGridView.Columns.GetVisibleColumns();
                // The column chooser is shown and data-bound only together with the header row, so
                // turning DisplayHeader off also hides column selection.
                if (parentGridView.DisplayHeader)
                {
                    columnChooser.Visible = true;
                    columnChooser.DataBind();

                    TableHeaderRow headerRow = new TableHeaderRow();
                    headerRow.CssClass = tableHeaderRowCssClass;
                    PopulateHeaderRow(headerRow, visibleColumns);
                    dataTable.Rows.Add(headerRow);
                }
                else
                {
                    columnChooser.Visible = false;
                }
                // Rows alternate CSS classes by position in the data source: row 0 gets grid-tr1,
                // row 1 gets grid-tr2, row 2 gets grid-tr1 again. The header does not count.
                int rowIndex = 0;
                foreach (GridViewRowDataItem item in dataSource)
                {
                    GridViewDataRow dataRow = new GridViewDataRow(item);
                    dataRow.CssClass = GetDataRowCssClass(rowIndex++);
                    // The row is added to the table before its cells are populated, so
                    // PopulateCell can reach the row through cell.Parent.
                    dataTable.Rows.Add(dataRow);
                    PopulateDataRow(dataRow, visibleColumns);
                }

                InsertCellWidthInFirstRow(visibleColumns);
            }

            protected override void CreateChildControls()
            {
                CssClass = nonEmptyContentPanelCssClass;
                ClientVisible = false;

                CreateTopPanel();
                CreateTablePanel();

                CreatePagingPanel();
            }

            protected override bool VisibleForGridViewChildPanel
            {
                get { return ClientVisible; }
                set { ClientVisible = value; }
            }

            IGridViewPagingPanel IGridViewNonEmptyContentPanel.PagingPanel
            {
                get { return PagingPanel; }
            }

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

            /// <summary>
            /// Returns one entry per table row, including the header. Non-data rows give null, so
            /// the indexes match dataTable.Rows.
            /// </summary>
            public GridViewRowDataItem[] GetRowDataItems()
            {
                EnsureChildControls();

                GridViewRowDataItem[] result = new GridViewRowDataItem[dataTable.Rows.Count];
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    System.Web.UI.WebControls.TableRow rowFilledGeneric = dataTable.Rows[i];

                    GridViewDataRow dataRow = rowFilledGeneric as GridViewDataRow;
                    if (dataRow == null)
                    {
                        result[i] = null;
                    }
                    else
                    {
                        result[i] = dataRow.DataItem;
                    }
                }
                return result;
            }

            #region Implementation

            private void CreateTopPanel()
            {
                topPanel = new PanelWithoutID();
                topPanel.CssClass = topPanelCssClass + " clear";
                Controls.Add(topPanel);

                statusPanel = new GridViewStatusPanel();
                topPanel.Controls.Add(statusPanel);

                operationsPanel = new GridViewSelectedRowOperationsPanel();
                topPanel.Controls.Add(operationsPanel);
            }

            private void CreateTablePanel()
            {
                tablePanel = new PanelWithoutID();
                tablePanel.CssClass = tablePanelCssClass;
                Controls.Add(tablePanel);

                // FindParentGridView is called while child controls are being created, so this
                // panel must already sit under the grid at that moment.
                columnChooser = new GridViewColumnChooser();
                columnChooser.ParentGrid = FindParentGridView();
                columnChooser.ID = "Chooser";
                // The chooser's event is turned into a bubbled column-choose command by
                // ColumnChooser_ColumnChoose.
                columnChooser.ColumnChoose += ColumnChooser_ColumnChoose;
                tablePanel.Controls.Add(columnChooser);

                dataTable = new Table();
                tablePanel.Controls.Add(dataTable);
                dataTable.CssClass = tableCssClass;
            }

            private void CreatePagingPanel()
            {
                pagingPanel = new GridViewPagingPanel();
                Controls.Add(pagingPanel);
            }

            /// <summary>
            /// Each header cell combines the column's header class with the shared cell class. The
            /// last cell also gets grid-lastCell, whether or not it already has a class.
            /// </summary>
            private static void PopulateHeaderRow(TableHeaderRow headerRow,
                IList<GridViewColumn> visibleColumns)
            {
                for (int i = 0; i < visibleColumns.Count; i++)
                {
                    GridViewColumn column = visibleColumns[i];
                    TableHeaderCell headerCell = new TableHeaderCell();
                    headerRow.Cells.Add(headerCell);
                    headerCell.CssClass = HtmlUtils.AddCssClass(column.HeaderCellCssClass, tableCellCssClass);
                    column.PopulateHeaderCell(headerCell);
                    if (i == visibleColumns.Count - 1)
                    {
                        if (string.IsNullOrEmpty(headerCell.CssClass))
                        {
                            headerCell.CssClass = tabelLastHeaderCellCssClass;
                        }
                        else
                        {
                            headerCell.CssClass += " " + tabelLastHeaderCellCssClass;
                        }
                    }
                }

            }

            /// <summary>
            /// Adds one cell per visible column, in the same order as the header, and lets the
            /// column fill it from the row's data item.
            /// </summary>
            private static void PopulateDataRow(GridViewDataRow dataRow, IList<GridViewColumn> visibleColumns)
            {
                foreach (GridViewColumn column in visibleColumns)
                {
                    TableCell cell = new TableCell();
                    dataRow.Cells.Add(cell);
                    cell.CssClass = HtmlUtils.AddCssClass(column.DataCellCssClass, tableCellCssClass);
                    column.PopulateCell(cell, dataRow.DataItem);
                }
            }

            private static string GetDataRowCssClass(int rowIndex)
            {
                if (rowIndex % 2 == 0)
                {
                    return tableDataRow1CssClass;
                }
                else
                {
                    return tableDataRow2CssClass;
                }
            }

            /// <summary>
            /// Sets percentage widths on the first row only, which is the header when one is shown.
            /// Example: weights 1, 3 and 4 sum to 8 and give 12%, 37% and 50%. The integer cast
            /// truncates, so the total can fall short of 100. With no rows or a weight sum of zero,
            /// no widths are set.
            /// </summary>
            private void InsertCellWidthInFirstRow(IList<GridViewColumn> visibleColumns)
            {
                if (dataTable.Rows.Count == 0)
                {
                    return;
                }

                int sumWeight = 0;
                foreach (GridViewColumn col in visibleColumns)
                {
                    sumWeight += col.WidthWeight;
                }
                if (sumWeight == 0)
                {
                    return;
                }

                System.Web.UI.WebControls.TableRow firstRow = dataTable.Rows[0];

                for (int i = 0; i < visibleColumns.Count; i++)
                {
                    GridViewColumn col = visibleColumns[i];
                    TableCell cell = firstRow.Cells[i];
                    cell.Width = new Unit((int)(col.WidthWeight * 100.0 / sumWeight), UnitType.Percentage);
                }
            }

            private void ColumnChooser_ColumnChoose(object sender, EventArgs e)
            {
                CommandEventArgs args = new CommandEventArgs(ColumnChooseCommandName, null);
                RaiseBubbleEvent(sender, args);
            }

            #endregion Implementation
        }

        /// <summary>
        /// Shows either the status title or a selection summary with select-all and clear links.
        /// The choice is made at PreRenderComplete from the select-row column's state.
        /// </summary>
        private class GridViewStatusPanel : GridViewChildPanel
        {
            private LabelWithoutID titleLabel;
            private PanelWithoutID selectObjectsPanel;
            private LabelWithoutID selectObjectsLabel;
            private HyperLinkWithoutID selectAllObjectsLink;
            private HyperLinkWithoutID deselectAllObjectsLink;

            protected override void CreateChildControls()
            {
                CssClass = statusPanelCssClass;

                titleLabel = new LabelWithoutID();
                Controls.Add(titleLabel);
                titleLabel.CssClass = statusTitleLabelCssClass;

                selectObjectsPanel = new PanelWithoutID();
                Controls.Add(selectObjectsPanel);
                selectObjectsPanel.Visible = false;
                selectObjectsPanel.CssClass = statusSelectObjectsPanelCssClass;

                selectObjectsLabel = new LabelWithoutID();
                selectObjectsPanel.Controls.Add(selectObjectsLabel);

                selectObjectsPanel.Controls.Add(new LiteralControl("&nbsp;"));

                selectAllObjectsLink = new HyperLinkWithoutID();
                selectObjectsPanel.Controls.Add(selectAllObjectsLink);
                selectAllObjectsLink.CssClass = selectAllObjectsLinkCssClass;
                selectAllObjectsLink.Text = CommonStrings.SelectAllObjectsAllPages;
                selectAllObjectsLink.NavigateUrl = "javascript:{}";

                deselectAllObjectsLink = new HyperLinkWithoutID();
                selectObjectsPanel.Controls.Add(deselectAllObjectsLink);
                deselectAllObjectsLink.CssClass = deselectAllObjectsLinkCssClass;
                deselectAllObjectsLink.Text = CommonStrings.ClearSelection;
                deselectAllObjectsLink.NavigateUrl = "javascript:{}";
            }

            /// <summary>
            /// Subscribes to Page.PreRenderComplete on each request. That event follows the async
            /// pre-render tasks, including the data load the grid registers in OnLoad.
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                Page.PreRenderComplete += Page_PreRenderComplete;
            }

            public LabelWithoutID TitleLabel
            {
                get
                {
                    EnsureChildControls();
                    return titleLabel;
                }
            }

            /// <summary>
            /// With no keys and no all-selected flag, only the title is shown. Otherwise the
            /// summary reads "all", the singular message for one key, or the formatted count. The
            /// count includes keys on other pages; for example, 3 keys give the template filled
            /// with 3.
            /// </summary>
            private void Page_PreRenderComplete(object sender, EventArgs e)
            {
                EnsureChildControls();
                GridView parentGrid = FindParentGridView();

                selectObjectsPanel.Visible = true;
                if (parentGrid.SelectRowColumn.SelectedRowKeys.Count == 0 &&
                    !parentGrid.SelectRowColumn.AllRowsSelected)
                {
                    titleLabel.ClientVisible = true;
                    selectObjectsPanel.ClientVisible = false;
                }
                else
                {
                    titleLabel.ClientVisible = false;
                    selectObjectsPanel.ClientVisible = true;
                    if (parentGrid.SelectRowColumn.AllRowsSelected)
                    {
                        selectObjectsLabel.Text = string.Format(
                            CultureInfo.CurrentCulture,
                            ClientStrings.ObjectsSelectedTemplate, ClientStrings.All);
                        // Once everything is selected, the select-all link is hidden and only the
                        // clear link is offered.
                        selectAllObjectsLink.ClientVisible = false;
                        deselectAllObjectsLink.ClientVisible = true;
                    }
                    else
                    {
                        if (parentGrid.SelectRowColumn.SelectedRowKeys.Count == 1)
                        {
                            selectObjectsLabel.Text = ClientStrings.ObjectSelected;
                        }
                        else
                        {
                            selectObjectsLabel.Text = string.Format(
                                CultureInfo.CurrentCulture,
                                ClientStrings.ObjectsSelectedTemplate,
                                parentGrid.SelectRowColumn.SelectedRowKeys.Count);
                        }

                        deselectAllObjectsLink.ClientVisible = false;
                        // With a partial selection, the clear link is hidden and select-all is
                        // offered only while the page bar is server-visible.
                        selectAllObjectsLink.ClientVisible = parentGrid.contentPanel.
                            NonEmptyContentPanel.PagingPanel.PageBarPanel.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Bar of operations for selected rows. Embedded operations are shown either inline or
        /// inside a rollup button placed last. The panel is highlighted while rows are selected.
        /// </summary>
        private class GridViewSelectedRowOperationsPanel : GridViewChildPanel
        {
            private Panel titlePanel;
            private Panel otherOperationsRollupButtonPanel;

            protected override void CreateChildControls()
            {
                CssClass = operationsPanelCssClass + " menu";
            }

            /// <summary>
            /// Operation controls are built during Load on every request, and each operation's
            /// SelectedForExecution is wired to bubble a command.
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                CreateOperationControls();
                Page.PreRenderComplete += Page_PreRenderComplete;
            }

            /// <summary>
            /// Decides visibility at render time. The rollup panel is shown only if some visible
            /// embedded operation belongs under more actions. The whole panel hides itself when no
            /// visible embedded operation exists, and it does not become visible again from here.
            /// </summary>
            public override void RenderControl(HtmlTextWriter writer)
            {
                GridView parentGrid = FindParentGridView();

                bool flagOperationExist = false;
                bool flagOperationInRollup = false;
                for (int i = 0; i < parentGrid.SelectedRowOperations.Count; i++)
                {
                    GridViewSelectedRowOperation operation = parentGrid.SelectedRowOperations[i];
                    if (operation.IsEmbedded && operation.Visible)
                    {
                        flagOperationExist = true;
                        if (operation.DisplayedInMoreActions)
                        {
                            flagOperationInRollup = true;
                        }
                    }
                }
                if (this.otherOperationsRollupButtonPanel != null)
                {
                    this.otherOperationsRollupButtonPanel.Visible = flagOperationInRollup;
                }
                if (!flagOperationExist)
                {
                    Visible = false;
                }

                base.RenderControl(writer);
            }

            /// <summary>
            /// Builds the optional title, then the rollup button panel, then the operation panels.
            /// Every operation gets its execution handler, but only embedded ones get a panel.
            /// </summary>
            private void CreateOperationControls()
            {
                EnsureChildControls();

                GridView parentGrid = FindParentGridView();

                if (parentGrid.SelectedRowOperations.Count == 0)
                {
                    return;
                }

                if (parentGrid.DisplaySelectedRowOperationsTitle)
                {
                    titlePanel = new Panel();
                    Controls.Add(titlePanel);
                    titlePanel.CssClass = operationsTitlePanelCssClass + " title item";
                    titlePanel.Controls.Add(new LiteralControl(Strings.OnSelection));
                }

                otherOperationsRollupButtonPanel = new Panel();
                this.Controls.Add(otherOperationsRollupButtonPanel);
                otherOperationsRollupButtonPanel.CssClass =
                    "item itemWithRollupButton " + otherOperationsPanelCssClass;
                OtherOperationsRollupButton rb = new OtherOperationsRollupButton();
                rb.ID = "OOpsRbtn";
                otherOperationsRollupButtonPanel.Controls.Add(rb);

                rb.CaptionLabelCssClass = OperationLinkCssClass;

                rb.DisabledHoverBehavior = true;

                for (int i = 0; i < parentGrid.SelectedRowOperations.Count; i++)
                {
                    GridViewSelectedRowOperation operation = parentGrid.SelectedRowOperations[i];
                    operation.SelectedForExecution += Operation_SelectedForExecution;
                    if (operation.IsEmbedded)
                    {
                        OperationPanel operationPanel = new OperationPanel();
                        operationPanel.CssClass = operationPanelCssClass;
                        if (operation.DisplayedInMoreActions)
                        {
                            rb.OperationPanels.Add(operationPanel);
                            operation.CreateControl(operationPanel);
                        }
                        else
                        {
                            HtmlUtils.AddCssClass(operationPanel, "item");
                            // Inserts before the last control, which is always the rollup panel.
                            // Example: title, A, B, rollup, with the rollup staying last however
                            // many inline operations are added.
                            this.Controls.AddAt(Controls.Count - 1, operationPanel);
                            operation.CreateControl(operationPanel);
                        }
                    }
                }
            }

            /// <summary>
            /// Appends the grid's highlight class while any row key is known or all rows are
            /// selected.
            /// </summary>
            private void Page_PreRenderComplete(object sender, EventArgs e)
            {
                GridView parentGrid = FindParentGridView();
                if (parentGrid.SelectRowColumn.AllRowsSelected ||
                    parentGrid.SelectRowColumn.SelectedRowKeys.Count != 0)
                {
                    CssClass = HtmlUtils.AddCssClass(CssClass, parentGrid.HighlightCssClass);
                }
            }

            /// <summary>
            /// Bubbles the operation-selected command. Its handler is empty, so the bubble ends in
            /// the Update that ProcessCommandEvent performs.
            /// </summary>
            private void Operation_SelectedForExecution(object sender, EventArgs e)
            {
                CommandEventArgs args = new CommandEventArgs(OperationSelectedForExecutionCommandName, null);
                RaiseBubbleEvent(sender, args);
            }
        }

        /// <summary>
        /// Lays out three parts in tables: the page-size drop-down, a show-more button, and the
        /// page bar. Changing the drop-down posts back and bubbles a page-size change.
        /// </summary>
        private class GridViewPagingPanel : GridViewChildPanel, IGridViewPagingPanel
        {
            private Panel pageSizePanel;
            private CustomDropDownList pageSizeDropDownList;
            private GridViewChildPanel showMorePanel;
            private GridViewPageBarPanel pageBarPanel;

            private GridViewPossiblePageSizeList possiblePageSizes;

            protected override void CreateChildControls()
            {
                CssClass = pagingPanelCssClass + " clear";

                Table layoutTable = new Table();
                Controls.Add(layoutTable);
                TableRow layoutTableFirstRow = new TableRow();
                layoutTable.Rows.Add(layoutTableFirstRow);

                TableCell leftCell = new TableCell();
                layoutTableFirstRow.Cells.Add(leftCell);

                pageSizePanel = new PanelWithoutID();
                pageSizePanel.CssClass = pageSizePanelCssClass;
                leftCell.Controls.Add(pageSizePanel);

                pageSizePanel.Controls.Add(new LiteralControl(
                    "<dl class=\"clear\"><dt>" + CommonStrings.PageSize + "</dt><dd>"
                ));
                pageSizeDropDownList = new CustomDropDownList();
                pageSizeDropDownList.ID = "PageSize";
                pageSizePanel.Controls.Add(pageSizeDropDownList);
                pageSizeDropDownList.AutoPostBack = true;
                pageSizeDropDownList.SelectedIndexChanged += PageSizeDropDownList_SelectedIndexChanged;
                pageSizeDropDownList.CssClass = pageSizeDropDownListCssClass;
                pageSizePanel.Controls.Add(new LiteralControl(
                                         "</dd></dl>"
                ));

                TableCell middleCell = new TableCell();
                layoutTableFirstRow.Cells.Add(middleCell);

                Table middleTable = new Table();
                middleCell.Controls.Add(middleTable);
                middleTable.HorizontalAlign = HorizontalAlign.Right;
                TableRow middleTableFirstRow = new TableRow();
                middleTable.Rows.Add(middleTableFirstRow);
                TableCell middleCellInMiddleTable = new TableCell();
                middleTableFirstRow.Cells.Add(middleCellInMiddleTable);

                // The show-more LinkButton carries ShowMoreCommandName. When clicked it bubbles a
                // CommandEventArgs, which GridView.OnBubbleEvent sends to ShowMoreCommandHandler.
                showMorePanel = new GridViewChildPanel();
                showMorePanel.CssClass = "grid-showMorePnl button";
                middleCellInMiddleTable.Controls.Add(showMorePanel);
                LinkButton showMore = new LinkButton();
                showMore.Text = CommonStrings.ShowMore;
                showMore.CommandName = ShowMoreCommandName;
                showMorePanel.Controls.Add(showMore);

                TableCell rightCell = new TableCell();
                middleTableFirstRow.Cells.Add(rightCell);

                pageBarPanel = new GridViewPageBarPanel();
                pageBarPanel.CssClass = pageBarPanelCssClass;
                rightCell.Controls.Add(pageBarPanel);
            }

            public GridViewPageBarPanel PageBarPanel
            {
                get
                {
                    EnsureChildControls();
                    return pageBarPanel;
                }
            }

            IGridViewPageBarPanel IGridViewPagingPanel.PageBarPanel
            {
                get { return PageBarPanel; }
            }

            /// <summary>
            /// The page size is simply the drop-down's selected value parsed as an integer. Setting
            /// it selects the matching item.
            /// </summary>
            public int PageSize
            {
                get { return PossiblePageSizes.SelectedPageSize; }
                set { PossiblePageSizes.SelectedPageSize = value; }
            }

            IList<int> IGridViewPagingPanel.PossiblePageSizes
            {
                get { return PossiblePageSizes; }
            }

            /// <summary>
            /// Calls EnsureChildControls first so the drop-down exists, then wraps it lazily. The
            /// wrapper does not copy the items; it reads the drop-down's own list each time.
            /// </summary>
            private GridViewPossiblePageSizeList PossiblePageSizes
            {
                get
                {
                    EnsureChildControls();

                    if (possiblePageSizes == null)
                    {
                        possiblePageSizes = new GridViewPossiblePageSizeList(pageSizeDropDownList);
                    }

                    return possiblePageSizes;
                }
            }

            IGridViewChildPanel IGridViewPagingPanel.ShowMorePanel
            {
                get { return ShowMorePanel; }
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
        }

        private class GridViewPageBarPanel : GridViewChildPanel, IGridViewPageBarPanel
        {
            /// <summary>
            /// Adds a link for each item that has a page index, storing the index in the rel
            /// attribute. Items whose index lies within PagesToDisplay get the selected class, so
            /// "show more" can highlight several pages. Indexes 0 to 8 also get grid-thin. Items
            /// without an index become plain labels.
            /// </summary>
            public void BindDataItems(IList<PageBarDataItem> dataSource)
            {
                if (dataSource == null)
                {
                    throw new ArgumentNullException("dataSource");
                }

                EnsureChildControls();
                GridView parentGrid = FindParentGridView();
                foreach (PageBarDataItem dataItem in dataSource)
                {
                    if (dataItem.PageIndex.HasValue)
                    {
                        HyperLink pageButton = new HyperLink();
                        pageButton.Attributes.Add("rel",
                            dataItem.PageIndex.Value.ToString(
                                CultureInfo.InvariantCulture));
                        pageButton.Text = dataItem.Text;
                        pageButton.NavigateUrl = "javascript:{}";
                        if (dataItem.PageIndex >= parentGrid.PagesToDisplay.FirstPageIndex &&
                            dataItem.PageIndex <= parentGrid.PagesToDisplay.LastPageIndex)
                        {
                            pageButton.CssClass = selectedPageCssClass + " button";
                        }
                        else
                        {
                            pageButton.CssClass = "button";
                        }
                        if (dataItem.PageIndex < 9)
                        {
                            pageButton.CssClass = HtmlUtils.AddCssClass(pageButton.CssClass, thinPageCssClass);
                        }
                        this.Controls.Add(pageButton);
                    }
                    else
                    {
                        Label label = new Label();
                        label.Text = dataItem.Text;
                        this.Controls.Add(label);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the cancel rollup button that shows the status text of a pending operation. It
        /// starts client-hidden, and the interface toggles it by client visibility.
        /// </summary>
        private class GridViewPendingPanel : GridViewChildPanel, IGridViewPendingPanel
        {
            private CancelRollupButton cancelRollupBtn;

            public void BindPendingOperationStatus(PendingOperationStatus status)
            {
                if (status == null)
                {
                    throw new ArgumentNullException("status");
                }

                CancelRollupBtn.StatusText = status.Message;
            }

            protected override void CreateChildControls()
            {
                CssClass = pendingPanelCssClass;
                ClientVisible = false;

                Table pendingTable = new Table();
                Controls.Add(pendingTable);
                pendingTable.CssClass = pendingPanelTableCssClass;
                TableRow firstRow = new TableRow();
                pendingTable.Rows.Add(firstRow);

                TableCell cell = new TableCell();
                firstRow.Cells.Add(cell);

                cancelRollupBtn = new CancelRollupButton();
                cell.Controls.Add(cancelRollupBtn);
                cancelRollupBtn.ID = "CBtn";
            }

            protected override bool VisibleForGridViewChildPanel
            {
                get { return ClientVisible; }
                set { ClientVisible = value; }
            }

            public CancelRollupButton CancelRollupBtn
            {
                get
                {
                    EnsureChildControls();
                    return cancelRollupBtn;
                }
            }
        }

        /// <summary>
        /// Presents the drop-down's items as a list of ints. Values are stored as invariant strings
        /// and shown as current-culture text; for example, 1000 has the value "1000" and might
        /// display as "1,000". Every item value must parse with int.Parse, or enumeration, lookups
        /// and SelectedPageSize throw.
        /// </summary>
        private class GridViewPossiblePageSizeList : IList<int>
        {
            #region Fields

            private CustomDropDownList dropDownList;
            #endregion Fields

            public GridViewPossiblePageSizeList(CustomDropDownList dropDownList)
            {
                this.dropDownList = dropDownList;
            }

            #region IList<int> Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public IEnumerator<int> GetEnumerator()
            {
                foreach (ListItem item in dropDownList.Items)
                {
                    yield return GetItemPageSize(item.Value);
                }
            }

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
                    if (item == GetItemPageSize(listItem.Value))
                    {
                        return true;
                    }
                }

                return false;
            }

            public void CopyTo(int[] array, int arrayIndex)
            {
                List<int> pageSizes = new List<int>(dropDownList.Items.Count);
                foreach (ListItem item in dropDownList.Items)
                {
                    pageSizes.Add(GetItemPageSize(item.Value));
                }
                pageSizes.CopyTo(array, arrayIndex);
            }

            public bool Remove(int item)
            {
                for (int i = 0; i < dropDownList.Items.Count; i++)
                {
                    ListItem listItem = dropDownList.Items[i];
                    if (item == GetItemPageSize(listItem.Value))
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

            public int IndexOf(int item)
            {
                for (int i = 0; i < dropDownList.Items.Count; i++)
                {
                    ListItem listItem = dropDownList.Items[i];
                    if (item == GetItemPageSize(listItem.Value))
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
                get
                {
                    return GetItemPageSize(dropDownList.Items[index].Value);
                }
                set
                {
                    // Replacing an item through the indexer is not supported. Use RemoveAt
                    // followed by Insert instead.
                    throw new NotSupportedException();
                }
            }

            #endregion IList<int> Members

            public int SelectedPageSize
            {
                get { return GetItemPageSize(dropDownList.SelectedValue); }
                set { dropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture); }
            }
            private static int GetItemPageSize(string selectedValue)
            {
                return int.Parse(selectedValue, CultureInfo.InvariantCulture);
            }

            private static ListItem CreateListItemForPageSize(int pageSize)
            {
                return new ListItem(pageSize.ToString(CultureInfo.CurrentCulture),
                    pageSize.ToString(CultureInfo.InvariantCulture));
            }
        }

        #endregion Private Types

        #region Internal Constants

        /// <summary>
        /// Splits a postback argument into a command name and an argument, as in "changePage:2".
        /// Only the first separator counts.
        /// </summary>
        internal const char CommandDataSeparator = ':';
        internal const string ChangePageCommandName = "changePage";
        internal const string SortCommandName = "sort";
        internal const string UpdateCommandName = "update";
        internal const string PageSizeChangeCommandName = "pageSizeChange";
        internal const string ShowMoreCommandName = "showMore";
        internal const string OperationSelectedForExecutionCommandName = "operationSelectedForExecution";
        internal const string RefreshCommandName = "refresh";
        internal const string ColumnChooseCommandName = "columnChoose";
        internal const string OperationLinkCssClass = "grid-operation-link";
        #endregion Internal Constants

        #region Private Constants

        private const string gridCssClass = "grid";
        private const string contentPanelCssClass = "grid-contentPnl";
        private const string nonEmptyContentPanelCssClass = "grid-nonemptyPnl";
        private const string topPanelCssClass = "grid-topPnl";
        private const string statusPanelCssClass = "grid-statusPnl";
        private const string statusTitleLabelCssClass = "grid-statusTitle";
        private const string statusSelectObjectsPanelCssClass = "grid-statusSelectObjPnl";
        private const string selectAllObjectsLinkCssClass = "grid-selectAllLink";
        private const string deselectAllObjectsLinkCssClass = "grid-deselectAllLink";
        private const string operationsPanelCssClass = "grid-operationsPnl";
        private const string operationsTitlePanelCssClass = "grid-operationsTitle";
        private const string operationPanelCssClass = "grid-operationPnl";
        private const string otherOperationsPanelCssClass = "grid-otherOperationsPnl";
        private const string tablePanelCssClass = "grid-tablePnl";
        private const string tableCssClass = "grid-table";

        private const string tableHeaderRowCssClass = "grid-hRow";
        private const string tableDataRow1CssClass = "grid-tr1";
        private const string tableDataRow2CssClass = "grid-tr2";
        private const string tableCellCssClass = "grid-c";
        private const string tabelLastHeaderCellCssClass = "grid-lastCell";

        private const string pagingPanelCssClass = "grid-pagingPnl";
        private const string pageSizePanelCssClass = "grid-pageSizePnl";
        private const string showMorePanelCssClass = "grid-showMorePnl";
        private const string pageBarPanelCssClass = "grid-pageBarPnl";

        private const string emptyContentPanelCssClass = "grid-emptyPnl";
        private const string notInitializedPanelCssClass = "grid-notInitPnl";

        private const string selectedPageCssClass = "grid-selected";
        private const string thinPageCssClass = "grid-thin";
        private const string pendingPanelCssClass = "grid-pendingPnl";
        private const string pendingPanelTableCssClass = "grid-pendingTable";
        private const string pageSizeDropDownListCssClass = "grid-pageSizeDropDownList";
        /// <summary>
        /// Private key for the CustomCommand handlers in the control's Events list.
        /// </summary>
        private static readonly object customCommandEventKey = new object();

        /// <summary>
        /// Key of the client-state JSON entry that holds the pending operation id.
        /// </summary>
        private const string pendingOperationIdParamName = "PendingOperationId";
        /// <summary>
        /// Key of the client-state JSON entry that holds per-column state, keyed by column name.
        /// </summary>
        private const string columnsStateParamName = "ColumnsState";

        #endregion Private Constants

        #region Private Fields

        private UpdatePanel updatePanel;
        private ClientPropertiesContainer clientPropertiesContainer;

        /// <summary>
        /// Starts at page range (0,0). Reset and a page-size change return to it.
        /// </summary>
        private PageRange pagesToDisplay = new PageRange(0, 0);

        private GridViewContentPanel contentPanel;
        private GridViewPendingPanel pendingPanel;

        private GridViewColumnCollection columns;
        private GridViewSelectRowColumn selectRowColumn;

        private GridViewSortOptions sortingOptions;
        private GridViewSelectedRowOperationCollection selectedRowOperations;

        private GridViewPresenter presenter;
        /// <summary>
        /// Minus one until the presenter or client state supplies an id. It travels to and from the
        /// client in client state.
        /// </summary>
        private int pendingOperationId = -1;

        /// <summary>
        /// Set by Update. MustBeUpdated reads it only during async postbacks.
        /// </summary>
        private bool mustBeUpdated;
        private bool wereParametersChanged;
        /// <summary>
        /// True only from OnLoad of a postback until OnPreRender. Outside that window,
        /// WereParametersChanged ignores writes.
        /// </summary>
        private bool trackParametersChanging;

        /// <summary>
        /// Object types are compared case-insensitively. The set is saved to control state as an
        /// array and restored into this same instance.
        /// </summary>
        private HashSet<string> fetchedObjectTypes =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Static, so one handler table is shared by every grid in the process. The handlers
        /// receive the grid as the source argument.
        /// </summary>
        private static Dictionary<string, CommandEventHandler> knownCommandHandlers;

        #endregion Private Fields

        /// <summary>
        /// Enables client state and sets default sort images and the service URL. Subclasses can
        /// override these through properties.
        /// </summary>
        protected GridView()
            : base()
        {
            EnabledClientState = true;
            ServiceUrl = "~/GatewayService.asmx";
            SortAscImageUrl = CommonImages.BuildImageUrl("grid.sortup.png");
            SortDescImageUrl = CommonImages.BuildImageUrl("grid.sortdown.png");
        }

        #region Events

        /// <summary>
        /// Raised for any command whose name is not in the handler table, including commands
        /// bubbled from controls a subclass adds. Update still follows.
        /// </summary>
        public event CommandEventHandler CustomCommand
        {
            add
            {
                Events.AddHandler(customCommandEventKey, value);
            }
            remove
            {
                Events.RemoveHandler(customCommandEventKey, value);
            }
        }

        #endregion Events

        #region Implementation of IGridView

        bool IGridView.AllowPaging
        {
            get { return this.AllowPaging; }
        }

        ICollection<IGridViewColumn> IGridView.Columns
        {
            get { return this.Columns; }
        }

        IGridViewContentPanel IGridView.ContentPanel
        {
            get { return this.ContentPanel; }
        }

        ICollection<string> IGridView.ExtraRequiredFieldNames
        {
            get { return this.ExtraRequiredFieldNames; }
        }

        bool IGridView.MustBeUpdated
        {
            get { return this.MustBeUpdated; }
        }

        ICollection<IGridViewSelectedRowOperation> IGridView.SelectedRowOperations
        {
            get { return this.SelectedRowOperations; }
        }

        PageRange IGridView.PagesToDisplay
        {
            get { return this.PagesToDisplay; }
            set { this.PagesToDisplay = value; }
        }

        int IGridView.PageSize
        {
            get { return this.PageSize; }
            set { this.PageSize = value; }
        }

        bool IGridView.PersistData
        {
            get { return this.PersistData; }
        }

        IGridViewPendingPanel IGridView.PendingPanel
        {
            get { return this.PendingPanel; }
        }

        int IGridView.PendingOperationId
        {
            get { return this.PendingOperationId; }
            set { this.PendingOperationId = value; }
        }

        int IGridView.SizeLimit
        {
            get { return this.SizeLimit; }
            set { this.SizeLimit = value; }
        }

        GridViewSortOptions IGridView.SortingOptions
        {
            get { return this.SortingOptions; }
            set { this.SortingOptions = value; }
        }

        bool IGridView.WereParametersChanged
        {
            get { return this.WereParametersChanged; }
        }

        HashSet<string> IGridView.FetchedObjectTypes
        {
            get { return this.FetchedObjectTypes; }
        }

        bool IGridView.DisplaySelectedRowOperations
        {
            get { return this.DisplaySelectedRowOperations; }
            set { this.DisplaySelectedRowOperations = value; }
        }

        void IGridView.Update()
        {
            Update();
        }

        #endregion Implementation of IGridView

        #region Implementation of IPostBackEventHandler

        /// <summary>
        /// Receives the string that the client puts in place of {0} in postBackEventReference, for
        /// example "sort:Name". An empty argument is ignored without calling Update.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            EnsureChildControls();

            if (string.IsNullOrEmpty(eventArgument))
            {
                return;
            }
            CommandEventArgs args = ParseCommandArguments(eventArgument);
            ProcessCommandEvent(args);
        }

        #endregion Implementation of IPostBackEventHandler

        public string QueryStringControlKey
        {
            get { return ViewStateAccessor.GetValue<string>("QueryStringControlKey", null); }
            set { ViewStateAccessor.SetValue("QueryStringControlKey", value); }
        }

        /// <summary>
        /// Delegates to the presenter, which decides which query-string keys it reads. A null
        /// collection is rejected.
        /// </summary>
        public void LoadQueryStringState(System.Collections.Specialized.NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            Presenter.LoadQueryStringState(state, forAsyncNavigating);
        }

        public void SaveQueryStringState(System.Collections.Specialized.NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            Presenter.SaveQueryStringState(state, forAsyncNavigating);
        }
        /// <summary>
        /// Called once, the first time Presenter is read. Subclasses return the presenter that
        /// loads and binds data.
        /// </summary>
        protected abstract GridViewPresenter CreatePresenter();

        #region Overrides of System.Web.UI.Control

        /// <summary>
        /// The UpdatePanel is conditional with child triggers enabled, so postbacks from controls
        /// inside it refresh the panel. Update covers postbacks raised by the grid itself.
        /// </summary>
        protected override void CreateChildControls()
        {
            updatePanel = new UpdatePanel();
            updatePanel.UpdateMode = UpdatePanelUpdateMode.Conditional;
            updatePanel.ChildrenAsTriggers = true;
            Controls.Add(updatePanel);

            clientPropertiesContainer = new ClientPropertiesContainer(this);
            updatePanel.ContentTemplateContainer.Controls.Add(clientPropertiesContainer);
            clientPropertiesContainer.ID = "CPropContainer";

            contentPanel = new GridViewContentPanel();
            contentPanel.CssClass = contentPanelCssClass;
            updatePanel.ContentTemplateContainer.Controls.Add(contentPanel);

            pendingPanel = new GridViewPendingPanel();
            updatePanel.ContentTemplateContainer.Controls.Add(pendingPanel);
        }

        /// <summary>
        /// Handles every bubbled CommandEventArgs that has a name and returns true, so such
        /// commands go no further up. Other events and nameless commands keep bubbling.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs command = args as CommandEventArgs;
            if (command == null || string.IsNullOrEmpty(command.CommandName))
            {
                return false;
            }

            ProcessCommandEvent(command);

            return true;
        }

        /// <summary>
        /// Registering with the ScriptManager makes postbacks aimed at this control async when a
        /// manager exists. Registering for control state is what makes SaveControlState and
        /// LoadControlState run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ScriptManager sm = ScriptManager.GetCurrent(this.Page);
            if (sm != null)
            {
                sm.RegisterAsyncPostBackControl(this);
            }

            Page.RegisterRequiresControlState(this);
        }

        /// <summary>
        /// The presenter loads first. Then data loading is queued as an async pre-render task.
        /// Parameter tracking starts only on postbacks, so setting up on the first request does not
        /// count as a change.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Presenter.LoadControl();

            Page.AddOnPreRenderCompleteAsync(new BeginEventHandler(BeginLoadingDataEventHandler),
                                             new EndEventHandler(EndLoadingDataEventHandler));

            if (this.Page.IsPostBack)
            {
                trackParametersChanging = true;
            }
        }

        /// <summary>
        /// Only when EnableAsyncNavigation is on. The page must then be a PageBase, or the cast
        /// throws.
        /// </summary>
        private void AddAsyncNavigationHistoryPoint()
        {
            if (EnableAsyncNavigation)
                ((PageBase)this.Page).AddHistoryPoint();
        }

        /// <summary>
        /// Tracking stops before the base pre-render, so later property changes do not set
        /// WereParametersChanged. Each column then recomputes its visibility.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            this.trackParametersChanging = false;
            base.OnPreRender(e);

            foreach (GridViewColumn column in Columns)
            {
                column.UpdateVisibility();
            }
        }

        /// <summary>
        /// Visible column names are saved only for selective columns. Column state is collected
        /// only from visible columns and only when non-null. Example: Name is shown, Email is
        /// hidden, and selection exists, which gives names [Name] and ColumnsState {SelectRow:
        /// keys}.
        /// </summary>
        protected override object SaveControlState()
        {
            GridViewControlState state = CreateControlStateContainer();
            state.BaseControlState = base.SaveControlState();
            state.PagesToDisplay = this.pagesToDisplay;
            state.PageSize = this.PageSize;
            state.SortingOptions = this.sortingOptions;

            List<string> visibleColumns = new List<string>();
            foreach (GridViewColumn column in Columns)
            {
                if (column.Visible && column.IsSelective)
                {
                    visibleColumns.Add(column.Name);
                }
            }
            state.VisibleColumnNames = visibleColumns.ToArray();

            Dictionary<string, object> columnsState = new Dictionary<string, object>();
            foreach (GridViewColumn column in Columns)
            {
                object columnState = null;
                if (column.Visible)
                {
                    columnState = column.SaveControlState();
                }
                if (columnState != null)
                {
                    columnsState.Add(column.Name, columnState);
                }
            }

            if (columnsState.Count != 0)
            {
                state.ColumnsState = columnsState;
            }

            // Always stored as an array, even when empty, so LoadControlState can pass it straight
            // to UnionWith.
            state.FetchedObjectTypes = this.fetchedObjectTypes.ToArray();
            return state;
        }

        /// <summary>
        /// Restores values into fields, bypassing the setters, so loading state never sets
        /// WereParametersChanged, which is off at this point anyway. PageSize goes through its
        /// setter into the drop-down.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            GridViewControlState state = (GridViewControlState)savedState;
            base.LoadControlState(state.BaseControlState);
            pagesToDisplay = state.PagesToDisplay;
            this.PageSize = state.PageSize;
            sortingOptions = state.SortingOptions;

            // Sorted ordinally so each selective column can be looked up with BinarySearch. A
            // selective column absent from the saved names becomes hidden.
            Array.Sort(state.VisibleColumnNames, StringComparer.Ordinal);
            foreach (GridViewColumn column in Columns)
            {
                if (column.IsSelective)
                {
                    column.Visible = Array.BinarySearch(state.VisibleColumnNames,
                        column.Name, StringComparer.Ordinal) >= 0;
                }
            }

            // Every column gets LoadControlState, receiving null when it has no saved entry. The
            // select-row column therefore still reads the posted checkboxes when nothing was saved
            // for it.
            foreach (GridViewColumn column in Columns)
            {
                Object columnState = null;
                if (state.ColumnsState != null && state.ColumnsState.ContainsKey(column.Name))
                {
                    columnState = state.ColumnsState[column.Name];
                }
                column.LoadControlState(columnState);
            }
            this.fetchedObjectTypes.Clear();
            this.fetchedObjectTypes.UnionWith(state.FetchedObjectTypes);
        }

        #region Client-side Support

        /// <summary>
        /// Produces JSON such as {"PendingOperationId":-1,"ColumnsState":{"SelectRow":[false,1]}}.
        /// ColumnsState is omitted when no visible column returns client state.
        /// </summary>
        protected override string SaveClientState()
        {
            Dictionary<string, object> state = new Dictionary<string, object>();
            state.Add(pendingOperationIdParamName, this.pendingOperationId);

            Dictionary<string, object> columnStates = new Dictionary<string, object>();
            foreach (GridViewColumn column in Columns)
            {
                object columnState = null;
                if (column.Visible)
                {
                    columnState = column.SaveClientState();
                }

                if (columnState != null)
                {
                    columnStates.Add(column.Name, columnState);
                }
            }

            if (columnStates.Count > 0)
            {
                state.Add(columnsStateParamName, columnStates);
            }

            return JavaScriptUtils.Serialize(state);
        }

        /// <summary>
        /// Each entry is optional. The pending operation id is unboxed as Int32, and each column
        /// receives only a non-null entry stored under its own name.
        /// </summary>
        protected override void LoadClientState(string source)
        {
            Dictionary<string, object> state = JavaScriptUtils.Deserialize<Dictionary<string, object>>(source);

            if (state.ContainsKey(pendingOperationIdParamName))
            {
                this.pendingOperationId = (Int32)state[pendingOperationIdParamName];
            }

            if (state.ContainsKey(columnsStateParamName))
            {
                IDictionary<string, object> columnStates = (IDictionary<string, object>)state[columnsStateParamName];
                if (columnStates != null)
                {
                    object columnState;
                    foreach (GridViewColumn column in Columns)
                    {
                        if (columnStates.TryGetValue(column.Name, out columnState) && columnState != null)
                        {
                            column.LoadClientState(columnState);
                        }
                    }
                }
            }
        }

        #endregion Client-side Support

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

            HtmlUtils.AddCssClass(cssClassBuilder, gridCssClass);
        }

        /// <summary>
        /// The postback reference is generated with the literal argument {0}, a placeholder the
        /// client can format with a command string. That string reaches RaisePostBackEvent.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty(
                "clientPropertiesContainerId",
                clientPropertiesContainer.ClientID
                );

            descriptor.AddProperty(
                "postBackEventReference",
                Page.ClientScript.GetPostBackEventReference(this, "{0}")
                );
        }

        #endregion

        #region Overrides of IScriptControl

        /// <summary>
        /// The presenter initializes before the base script-control setup. The page must be a
        /// PageBase, because the grid registers itself for query-string state.
        /// </summary>
        protected override void InitControl()
        {
            Presenter.InitControl();

            base.InitControl();

            ((PageBase)Page).RegisterRequiresQueryStringState(this);
        }
        #endregion Overrides of IScriptControl

        #region IGridView members

        /// <summary>
        /// Gets or sets a value indicating whether the grid should support paging.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowPaging
        {
            // Changing paging or sorting permissions counts as a parameter change, but only inside
            // the tracking window and only when the value really changes.
            get { return ViewStateAccessor.GetValue<bool>("AllowPaging", false); }
            set
            {
                if (AllowPaging != value)
                {
                    ViewStateAccessor.SetValue<bool>("AllowPaging", value);
                    WereParametersChanged = true;
                }
            }
        }

        /// <summary>
        /// States whether articular columns within the GridViewColumnCollection could be sorted
        /// </summary>
        [DefaultValue(false)]
        public bool AllowSorting
        {
            get { return ViewStateAccessor.GetValue<bool>("AllowSorting", false); }
            set
            {
                if (AllowSorting != value)
                {
                    ViewStateAccessor.SetValue<bool>("AllowSorting", value);
                    WereParametersChanged = true;
                }
            }
        }

        /// <summary>
        /// Created on first access through CreateColumns, whose default adds the select-row column.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        public GridViewColumnCollection Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = CreateColumns();
                }

                return columns;
            }
        }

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

        public IGridViewContentPanel ContentPanel
        {
            get
            {
                EnsureChildControls();
                return contentPanel;
            }
        }

        public bool EnableAsyncNavigation
        {
            get { return ViewStateAccessor.GetValue<bool>("EnableAsyncNavigation", false); }
            set { ViewStateAccessor.SetValue("EnableAsyncNavigation", value); }
        }

        public bool DoNotDisplayLinks
        {
            get { return ViewStateAccessor.GetValue<bool>("DoNotDisplayLinks", false); }
            set { ViewStateAccessor.SetValue("DoNotDisplayLinks", value); }
        }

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

        /// <summary>
        /// Off by default. Without it, BindDataRows builds no header row and hides the column
        /// chooser.
        /// </summary>
        public bool DisplayHeader
        {
            get { return ViewStateAccessor.GetValue<bool>("DisplayHeader", false); }
            set { ViewStateAccessor.SetValue("DisplayHeader", value); }
        }

        /// <summary>
        /// Reads and sets the server Visible of the operations panel. That same flag decides
        /// whether ClientPropertiesContainer sends operation descriptors.
        /// </summary>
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

        [DefaultValue(false)]
        public bool DisplaySelectRowColumn
        {
            get { return this.SelectRowColumn.Visible; }
            set { this.SelectRowColumn.Visible = value; }
        }

        public bool DisplaySelectedRowOperationsTitle
        {
            get { return ViewStateAccessor.GetValue<bool>("DisplaySelectedRowOperationsTitle", true); }
            set { ViewStateAccessor.SetValue("DisplaySelectedRowOperationsTitle", value); }
        }

        [ClientProperty]
        [ClientPropertyName("highlightCssClass")]
        [DefaultValue("highlighted")]
        public string HighlightCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("HighlightCssClass", "highlighted"); }
            set { ViewStateAccessor.SetValue<string>("HighlightCssClass", value); }
        }

        /// <summary>
        /// Stored in view state. ExtraRequiredFieldNames returns this same array, and the row item
        /// converter receives it too.
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] FieldsSerializedToClientSide
        {
            get
            {
                return ViewStateAccessor.GetArrayValue<string>("FieldsSerializedToClientSide");
            }
            set
            {
                ViewStateAccessor.SetValue<string[]>("FieldsSerializedToClientSide", value);
            }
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
        /// Null is rejected. Assigning an equal range is a no-op, while a different range replaces
        /// the field and flags a parameter change.
        /// </summary>
        public PageRange PagesToDisplay
        {
            get
            {
                return pagesToDisplay;
            }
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
        /// Backed by the paging drop-down, not by a field. Setting the current value returns early,
        /// so it neither flags a change nor touches the drop-down.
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

        [DefaultValue(false)]
        public bool PersistData
        {
            get { return ViewStateAccessor.GetValue<bool>("PersistData", false); }
            set { ViewStateAccessor.SetValue("PersistData", value); }
        }

        public IGridViewPendingPanel PendingPanel
        {
            get
            {
                EnsureChildControls();
                return pendingPanel;
            }
        }

        [ClientProperty]
        [ClientPropertyName("resizable")]
        [DefaultValue(false)]
        public bool Resizable
        {
            get { return ViewStateAccessor.GetValue<bool>("Resizable", false); }
            set { ViewStateAccessor.SetValue<bool>("Resizable", value); }
        }

        [ClientProperty]
        [ClientPropertyName("resizeMinWidth")]
        [DefaultValue(0)]
        public int ResizeMinWidth
        {
            get { return ViewStateAccessor.GetValue<int>("ResizeMinWidth", 0); }
            set { ViewStateAccessor.SetValue<int>("ResizeMinWidth", value); }
        }

        [ClientProperty]
        [ClientPropertyName("resizeMinHeight")]
        [DefaultValue(0)]
        public int ResizeMinHeight
        {
            get { return ViewStateAccessor.GetValue<int>("ResizeMinHeight", 0); }
            set { ViewStateAccessor.SetValue<int>("ResizeMinHeight", value); }
        }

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

        [ClientProperty]
        [ClientPropertyName("serviceUrl")]
        [DefaultValue("")]
        [UrlProperty]
        [RequiredProperty]
        public string ServiceUrl
        {
            get { return ViewStateAccessor.GetValue<string>("ServiceUrl", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("ServiceUrl", value); }
        }

        [DefaultValue("")]
        [UrlProperty]
        [Themeable(true)]
        public string SortAscImageUrl
        {
            get { return ViewStateAccessor.GetValue<string>("SortAscImageUrl", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("SortAscImageUrl", value); }
        }

        [DefaultValue("")]
        [UrlProperty]
        [Themeable(true)]
        public string SortDescImageUrl
        {
            get { return ViewStateAccessor.GetValue<string>("SortDescImageUrl", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("SortDescImageUrl", value); }
        }

        /// <summary>
        /// Null is allowed. Reset uses it to clear sorting. object.Equals avoids a change flag when
        /// the same options are set again.
        /// </summary>
        public GridViewSortOptions SortingOptions
        {
            get { return sortingOptions; }
            set
            {
                if (!object.Equals(sortingOptions, value))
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

        public int SizeLimit
        {
            get { return this.ViewStateAccessor.GetValue<int>("SizeLimit", 0); }
            set { this.ViewStateAccessor.SetValue<int>("SizeLimit", value); }
        }

        [MergableProperty(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        public UpdatePanelTriggerCollection UpdatePanelTriggers
        {
            get
            {
                EnsureChildControls();
                return updatePanel.Triggers;
            }
        }

        #region Protected members

        /// <summary>
        /// Created lazily on first use, and by then the subclass must be fully constructed, because
        /// CreatePresenter is virtual.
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

        protected ICollection<string> ExtraRequiredFieldNames
        {
            get { return FieldsSerializedToClientSide; }
        }

        protected HashSet<string> FetchedObjectTypes
        {
            get { return fetchedObjectTypes; }
        }

        /// <summary>
        /// Outside an async postback, or with no ScriptManager, this is always true. Inside an
        /// async postback it is true only after Update has been called in this request.
        /// </summary>
        protected bool MustBeUpdated
        {
            get
            {
                EnsureChildControls();
                ScriptManager sm = ScriptManager.GetCurrent(this.Page);
                if (sm == null || !sm.IsInAsyncPostBack)
                {
                    return true;
                }

                return this.mustBeUpdated;
            }
        }

        protected int PendingOperationId
        {
            get { return this.pendingOperationId; }
            set { this.pendingOperationId = value; }
        }

        /// <summary>
        /// Writes outside the OnLoad-to-OnPreRender window of a postback are silently dropped,
        /// whether they set the flag to true or to false.
        /// </summary>
        protected internal bool WereParametersChanged
        {
            get { return wereParametersChanged; }
            set
            {
                if (this.trackParametersChanging)
                {
                    this.wereParametersChanged = value;
                }
            }
        }


        #endregion

        #endregion

        #region Internal members

        /// <summary>
        /// Subclasses can return a derived container to hold extra fields. SaveControlState fills
        /// the base fields either way.
        /// </summary>
        internal virtual GridViewControlState CreateControlStateContainer()
        {
            return new GridViewControlState();
        }

        #endregion Internal members

        #region Private members

        /// <summary>
        /// Built on first use. If two threads build at once, CompareExchange publishes only the
        /// first dictionary and every caller reads that one back.
        /// </summary>
        private static Dictionary<string, CommandEventHandler> KnownCommandHandlers
        {
            get
            {
                if (knownCommandHandlers == null)
                {
                    Dictionary<string, CommandEventHandler> commands =
                        new Dictionary<string, CommandEventHandler>(StringComparer.Ordinal);

                    commands.Add(ChangePageCommandName, ChangePageCommandHandler);
                    commands.Add(SortCommandName, ChangeSortingCommandHandler);
                    commands.Add(UpdateCommandName, UpdateCommandHandler);
                    commands.Add(PageSizeChangeCommandName, PageSizeChangeCommandHandler);
                    commands.Add(ShowMoreCommandName, ShowMoreCommandHandler);
                    commands.Add(OperationSelectedForExecutionCommandName, OperationSelectedForExecutionCommandHandler);
                    commands.Add(RefreshCommandName, RefreshCommandHandler);
                    commands.Add(ColumnChooseCommandName, ColumnChooseCommandHandler);

                    Interlocked.CompareExchange(ref knownCommandHandlers, commands, null);
                }

                return knownCommandHandlers;
            }
        }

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

        public void ClearSelection()
        {
            this.SelectRowColumn.ClearSelection();
        }

        /// <summary>
        /// Hides selection and operations, clears any selection and turns off links. Subclasses can
        /// extend it.
        /// </summary>
        public virtual void MakeForPrintView()
        {
            EnsureChildControls();
            DoNotDisplayLinks = true;
            this.SelectRowColumn.ClearSelection();
            this.SelectRowColumn.Visible = false;
            contentPanel.NonEmptyContentPanel.OperationsPanel.Visible = false;
        }

        /// <summary>
        /// Goes through the property setters, so during the tracking window a changed page range or
        /// sort flags a parameter change. Selection and fetched types are cleared directly.
        /// </summary>
        public virtual void Reset()
        {
            PagesToDisplay = new PageRange(0, 0);
            SortingOptions = null;
            this.SelectRowColumn.ClearSelection();
            this.fetchedObjectTypes.Clear();
        }

        /// <summary>
        /// Always sets mustBeUpdated. During an async postback it also asks the conditional
        /// UpdatePanel to refresh. On full requests the panel renders anyway.
        /// </summary>
        public void Update()
        {
            this.mustBeUpdated = true;
            ScriptManager manager = ScriptManager.GetCurrent(this.Page);
            if (manager != null && manager.IsInAsyncPostBack)
            {
                updatePanel.Update();
            }
        }

        /// <summary>
        /// Creates columns of the grid.
        /// </summary>
        protected virtual GridViewColumnCollection CreateColumns()
        {
            // The collection initializer adds the select-row column. Overrides build their own
            // collection and decide whether to include it, though SelectRowColumn still exists for
            // the status and operations panels.
            return new GridViewColumnCollection(this) { SelectRowColumn };
        }

        protected virtual GridViewSelectedRowOperationCollection CreateSelectedRowOperations()
        {
            return new GridViewSelectedRowOperationCollection(this);
        }

        /// <summary>
        /// Raises the <see cref="CustomCommand"/> event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected virtual void OnCustomCommand(CommandEventArgs args)
        {
            CommandEventHandler handler = Events[customCommandEventKey] as CommandEventHandler;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// When the grid is hidden, returns a result that is already completed synchronously, so
        /// the page's async step ends without loading data. Otherwise the presenter starts the
        /// load.
        /// </summary>
        private IAsyncResult BeginLoadingDataEventHandler(object sender, EventArgs args, AsyncCallback callback, object extraData)
        {
            if (!Visible)
            {
                AsyncResultNoResult result = new AsyncResultNoResult(callback, extraData);
                result.SetAsCompleted(null, true);
                return result;
            }

            return Presenter.BeginLoadData(callback, extraData);
        }

        /// <summary>
        /// The completion callback can run without the request context, so Current is restored from
        /// the control's Context before presenter code runs.
        /// </summary>
        private void EndLoadingDataEventHandler(IAsyncResult asyncResult)
        {
            if (HttpContext.Current == null)
                HttpContext.Current = Context;

            if (!Visible)
            {
                AsyncResultNoResult result = (AsyncResultNoResult) asyncResult;
                result.EndInvoke();
                return;
            }

            Presenter.EndLoadData(asyncResult);
        }
        #region Commands support

        /// <summary>
        /// Example: "changePage:3" gives name changePage and argument "3". "refresh" gives argument
        /// null, and "sort:" also gives null, because nothing follows the separator.
        /// </summary>
        private static CommandEventArgs ParseCommandArguments(string str)
        {
            int index = str.IndexOf(CommandDataSeparator);
            string commandName;
            string commandArgument;
            if (index < 0)
            {
                commandName = str;
                commandArgument = null;
            }
            else
            {
                commandName = str.Substring(0, index);
                if (index < str.Length - 1)
                {
                    commandArgument = str.Substring(index + 1);
                }
                else
                {
                    commandArgument = null;
                }
            }

            return new CommandEventArgs(commandName, commandArgument);
        }

        #region CommandName Handlers

        /// <summary>
        /// Known names go to their static handler. Anything else, including an empty name, raises
        /// CustomCommand. Update follows every command, so the grid re-renders.
        /// </summary>
        private void ProcessCommandEvent(CommandEventArgs args)
        {
            CommandEventHandler handler;
            if (!string.IsNullOrEmpty(args.CommandName) &&
                KnownCommandHandlers.TryGetValue(args.CommandName, out handler))
            {
                handler(this, args);
            }
            else
            {
                OnCustomCommand(args);
            }
            Update();
        }

        /// <summary>
        /// Shows exactly one page. Example: argument "4" sets range (4,4). A missing or non-numeric
        /// argument leaves the page unchanged, and the command still triggers Update.
        /// </summary>
        private static void ChangePageCommandHandler(object source, CommandEventArgs e)
        {
            var gridView = (GridView)source;
            if (e.CommandArgument == null)
            {
                return;
            }
            try
            {
                int index = int.Parse((string)e.CommandArgument, CultureInfo.InvariantCulture);
                gridView.PagesToDisplay = new PageRange(index, index);
                gridView.AddAsyncNavigationHistoryPoint();
            }
            catch (InvalidCastException)
            { }
            catch (FormatException)
            { }
        }

        /// <summary>
        /// The argument is parsed by GridViewSortOptions.Parse. A FormatException keeps the current
        /// sorting.
        /// </summary>
        private static void ChangeSortingCommandHandler(object source, CommandEventArgs args)
        {
            var gridView = (GridView)source;
            if (args.CommandArgument == null)
            {
                return;
            }

            try
            {
                GridViewSortOptions sortingOptions = GridViewSortOptions.Parse(
                    (string)args.CommandArgument);
                gridView.SortingOptions = sortingOptions;
                gridView.AddAsyncNavigationHistoryPoint();
            }
            catch (FormatException)
            {
            }
        }

        /// <summary>
        /// Only flags the master page so that it does not update its info panel automatically. The
        /// grid refresh itself comes from Update in ProcessCommandEvent.
        /// </summary>
        private static void UpdateCommandHandler(object source, CommandEventArgs args)
        {
            var gridView = (GridView)source;
            BaseMasterPage masterPage = gridView.Page.Master as BaseMasterPage;
            if (masterPage != null)
            {
                masterPage.DoNotAutoUpdateInfoPanel = true;
            }
        }

        /// <summary>
        /// Returns to the first page, because the old range refers to the old page size, then lets
        /// the presenter store the new size.
        /// </summary>
        private static void PageSizeChangeCommandHandler(object source, CommandEventArgs e)
        {
            var gridView = (GridView)source;
            gridView.PagesToDisplay = new PageRange(0, 0);
            gridView.Presenter.SavePageSize();
            gridView.AddAsyncNavigationHistoryPoint();
        }

        /// <summary>
        /// Extends the range by one page at the end. Example: (2,3) becomes (2,4), and the page bar
        /// then marks pages 2 to 4 as selected.
        /// </summary>
        private static void ShowMoreCommandHandler(object source, CommandEventArgs e)
        {
            var gridView = (GridView)source;
            gridView.PagesToDisplay = new PageRange(
                    gridView.PagesToDisplay.FirstPageIndex, gridView.PagesToDisplay.LastPageIndex + 1);
            gridView.AddAsyncNavigationHistoryPoint();
        }

        /// <summary>
        /// Reads the checked column names from the posted form, applies them to the selectable
        /// columns, and lets the presenter store them.
        /// </summary>
        private static void ColumnChooseCommandHandler(object source, CommandEventArgs e)
        {
            GridView gridView = (GridView)source;
            IList<string> names = gridView.contentPanel.NonEmptyContentPanel.ColumnChooser.GetVisibleColumnsNames();
            gridView.Columns.SetSelectableColumnsVisiblity(names);
            gridView.Presenter.SaveColumnsVisibility();
        }

        /// <summary>
        /// Kept in the table so this command does not reach CustomCommand. Its only effect is the
        /// Update that follows every command.
        /// </summary>
        private static void OperationSelectedForExecutionCommandHandler(object source, CommandEventArgs e)
        {
        }

        /// <summary>
        /// Clears selection, including the all-selected flag, before the refresh re-renders the
        /// grid.
        /// </summary>
        private static void RefreshCommandHandler(object source, CommandEventArgs e)
        {
            GridView gridView = (GridView)source;
            gridView.SelectRowColumn.ClearSelection();
        }

        #endregion

        #endregion Commands support

        #endregion Private members

        #region Implementation of IControl

        /// <summary>
        /// These explicit implementations forward to the control's own Init, Load and PreRender
        /// events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }

        #endregion Implementation of IControl
    }
}
