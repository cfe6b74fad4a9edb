using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	/// <summary>
	/// Represents Adaxes grids. This some kind of a base class, it defines 
	/// general behaivior for all the pages having grid, for example, GridView presence,
	/// etc.
	/// </summary>
	/// <typeparam name="T">The specific grid type.</typeparam>
	public abstract class GridControl<T> : ScriptUserControlBase, IGridControl
		where T : IGridControl
	{
		#region fields

		/// <summary>
		/// Created on first use by the Presenter property, so subclasses must have their controls
		/// ready before the presenter is first touched.
		/// </summary>
		private GridControlPresenter<T> presenter;

		#endregion


		#region constructor

		/// <summary>
		/// Default constructor
		/// </summary>
		protected GridControl()
		{ }

		#endregion


		#region properties

		/// <summary>
		/// Gets the control that is used for grid rendering.
		/// </summary>
		protected abstract ScriptGridView GridView
		{
			get;
		}

		/// <summary>
		/// Gets the panel control that contains GridView.
		/// </summary>
		protected abstract Panel GridViewPanel
		{
			get;
		}

		/// <summary>
		/// Gets the panel control that is to be shown when Grid is empty.
		/// </summary>
		protected abstract Panel NoObjectsPanel
		{
			get;
		}

		/// <summary>
		/// Gets or sets a page index of the page that is now displayed.
		/// </summary>
		protected int CurrentPageIndex
		{
			get
			{
				return GridView.PageIndex;
			}
			set
			{
				GridView.PageIndex = value;
			}
		}

		/// <summary>
		/// Gets the number of the data rows on the current page.
		/// </summary>
		protected int DataRowCount
		{
			get
			{
				int result = 0;

				// Header, footer and pager rows are also in Rows, so only data rows are counted.
				foreach (GridViewRow row in GridView.Rows)
				{
					if (row.RowType == DataControlRowType.DataRow)
						result++;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets grid control presenter that is used by the control in order to implement all the logic.
		/// </summary>
		protected GridControlPresenter<T> Presenter
		{
			get
			{
				// Lazy creation means CreatePresenter runs at most once per control instance, on
				// the first access from any event.
				if (presenter == null)
					presenter = CreatePresenter();

				return presenter;
			}
		}

		#endregion


		#region methods reformed by subclassess

		/// <summary>
		/// Creates a presenter that is used by the control in order to implement 
		/// all the logic.
		/// </summary>
		/// <returns>A created presenter.</returns>
		protected abstract GridControlPresenter<T> CreatePresenter();

		#endregion


		#region methods (other)

		/// <summary>
		/// Returns a collection of the columns, that are currently displayed.
		/// </summary>
		/// <returns> Name of the visible columns.</returns>
		public virtual ICollection<string> GetVisibleColumns()
		{
			// Only selective columns are reported; fixed columns are never part of the saved or
			// persisted column choice.
			List<string> columnsToDisplay = new List<string>();

			for (int i = 0; i < GridView.Columns.Count; i++)
			{
				IGridColumn column = GridView.Columns[i] as IGridColumn;
				if (column != null &&
						column.IsSelective &&
						GridView.Columns[i].Visible)
					columnsToDisplay.Add(column.Name);
			}

			// Read-only so callers cannot change the list that control state saves.
			return columnsToDisplay.AsReadOnly();
		}

		/// <summary>
		/// Specifies columns to be visible in the grid.
		/// </summary>
		/// <param name="columns">A collection that contains names of columns to be visible. For the list of possible column names, 
		/// see <see cref="IGridColumn.Name"></see>.</param>
		/// <exception cref="ArgumentNullException"><paramref name="columns"/> is <see langword="null"/>.</exception>
		public virtual void SetVisibleColumns(ICollection<string> columns)
		{
			if (columns == null)
				throw new ArgumentNullException("columns");

			// Copying into a sorted array lets each column be checked by binary search; the
			// comparer must match the one used for sorting, or lookups miss.
			string[] visibleColumnsArray = new string[columns.Count];
			columns.CopyTo(visibleColumnsArray, 0);
			Array.Sort<string>(visibleColumnsArray, StringComparer.OrdinalIgnoreCase);

			for (int i = 0; i < GridView.Columns.Count; i++)
			{
				IGridColumn column = GridView.Columns[i] as IGridColumn;
				// Non-selective columns keep their current visibility; selective columns absent
				// from the list are hidden, so an empty collection hides them all.
				if (column != null &&
						column.IsSelective)
					GridView.Columns[i].Visible =
							Array.BinarySearch<string>(visibleColumnsArray, column.Name, StringComparer.OrdinalIgnoreCase) >= 0;
			}
		}

		#endregion


		#region helpers

		/// <summary>
		/// Restores view state settings from a previously saved state.
		/// </summary>
		/// <param name="savedState">The state to load.</param>
		protected override void LoadControlState(object savedState)
		{
			// Null state means nothing was saved, so the grid keeps its defaults.
			if (savedState == null) return;

			// The layout must mirror SaveControlState: base state, visible columns, then page
			// size.
			object[] loadState = (object[])savedState;

			base.LoadControlState(loadState[0]);

			// Columns are restored through the virtual setter so subclasses can update dependent
			// settings such as properties to load.
			SetVisibleColumns((ICollection<string>)loadState[1]);
			GridView.PageSize = (int)loadState[2];
		}

		/// <summary>
		/// Makes visual settings that allow displaying control in the print view mode.
		/// </summary>
		protected virtual void MakeForPrintView()
		{ }

		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			GridView.ColumnsChoose += new EventHandler(Grid_ColumnsChoose);

			// Page button count comes from the site-wide configuration, not from markup.
			GridView.PagerSettings.PageButtonCount = WebConfig.Current.GridPageCount;

			// Control state is saved only for controls registered here, so columns and page size
			// survive postbacks even with view state off.
			Page.RegisterRequiresControlState(this);
			// Panel visibility is decided after all PreRender handlers, when the rows are final.
			Page.PreRenderComplete += Page_PreRenderComplete;
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Print view is applied again each request because controls may be rebuilt after the
			// setter ran.
			if (ForPrintView)
				MakeForPrintView();
		}

		/// <summary>
		/// Saves any view state changes that have occurred since the last page postback.
		/// </summary>
		/// <returns>Returns the view state changes since the last page postback.</returns>
		protected override object SaveControlState()
		{
			// Index 0 is the base state, 1 the visible columns, 2 the page size; LoadControlState
			// reads them in this order.
			object[] saveState = new object[3];

			saveState[0] = base.SaveControlState();
			ICollection<string> columns = GetVisibleColumns();
			saveState[1] = columns;
			saveState[2] = GridView.PageSize;

			return saveState;
		}

		/// <summary>
		/// Controls grid visibility.
		/// </summary>
		/// <param name="visible"><b><see langword="true"/></b> if the grid is to be shown, 
		/// <b><see langword="false"/></b> — if the "No objects" panel.</param>
		private void SetGridVisibility(bool visible)
		{
			if (visible)
			{
				NoObjectsPanel.Visible = false;
				GridViewPanel.Visible = true;
			}
			else
			{
				NoObjectsPanel.Visible = true;
				GridViewPanel.Visible = false;
			}
		}

		#endregion

		#region IGridControl

		int IGridControl.CurrentPageIndex
		{
			get
			{
				return CurrentPageIndex;
			}
			set
			{
				CurrentPageIndex = value;
			}
		}

		int IGridControl.DataRowCount
		{
			get
			{
				return DataRowCount;
			}
		}

		bool IGridControl.ForPrintView
		{
			get
			{
				return ForPrintView;
			}
			set
			{
				ForPrintView = value;
			}
		}

		int IGridControl.PageIndex
		{
			get
			{
				return PageIndex;
			}
			set
			{
				PageIndex = value;
			}
		}

		int IGridControl.PageSize
		{
			get
			{
				return PageSize;
			}
			set
			{
				PageSize = value;
			}
		}

		string IGridControl.ParentViewName
		{
			get
			{
				return ParentViewName;
			}
		}

		bool IGridControl.PersistVisibleColumns
		{
			get
			{
				return PersistVisibleColumns;
			}
		}

		ICollection<string> IGridControl.GetVisibleColumns()
		{
			return GetVisibleColumns();
		}

		void IGridControl.SetVisibleColumns(ICollection<string> columns)
		{
			SetVisibleColumns(columns);
		}
		
		#endregion

		#region public properties (redeclarations)

		/// <summary>
		/// Gets or sets whether control is to be printed.
		/// </summary>
		public bool ForPrintView
		{
			get
			{
				return (bool)ViewStateAccessor.GetValue<bool>("ForPrintView", false);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("ForPrintView", value);
				// Setting to false does not undo print-view changes already made.
				if (value)
					MakeForPrintView();
			}
		}

		/// <summary>
		/// The size of the grid page.
		/// </summary>
		public int PageSize
		{
			get
			{
				return GridView.PageSize;
			}
			set
			{
				GridView.PageSize = value;
			}
		}

		/// <summary>
		/// Gets or sets a page index of the page that is now displayed.
		/// </summary>
		public int PageIndex
		{
			get
			{
				return GridView.PageIndex;
			}
			set
			{
				GridView.PageIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets username view from which control is loaded.
		/// </summary>
		public string ParentViewName
		{
			get
			{
				// Returns an empty string, not null, when never set.
				string viewName = ViewStateAccessor.GetValue<string>("ParentViewName", string.Empty);
				return viewName;
			}
			set
			{
				ViewStateAccessor.SetValue<string>("ParentViewName", value);
			}
		}

		/// <summary>
		/// Gets or sets whether visible properties are to be stored in provider settings store.
		/// </summary>
		public bool PersistVisibleColumns
		{
			get
			{
				return (bool)ViewStateAccessor.GetValue<bool>("PersistVisibleColumns", false);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("PersistVisibleColumns", value);
			}
		}

		#endregion


		#region event handlers

		/// <summary>
		/// Shows or hides corresponding panels depending on grid rows count.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void Page_PreRenderComplete(object sender, EventArgs e)
		{
			// An empty grid swaps in the no-objects panel; Rows includes only rendered rows of the
			// current page.
			SetGridVisibility(GridView.Rows.Count > 0);
		}

		/// <summary>
		/// Occurs when the visible columns of the grid are chosen.
		/// Perfoms view change.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void Grid_ColumnsChoose(object sender, EventArgs e)
		{
			Presenter.ChangeVisibleColumns();
		}

		#endregion

	}
}
