/*
 * Captures a grid view's state into a detached snapshot and later writes the changes made on that
 * snapshot back onto a real grid view. The constructor copies values from the prototype and wraps
 * each column, selected-row operation and panel in a nested collector class. Code working on the
 * snapshot then sets properties, binds data or calls Update, ClearSelection, AcceptExecutionResult
 * or AdjustUI, which only record what was asked. PassChanges replays those records onto the
 * target, walking columns and operations by position and the panels from parent to children, and
 * calls Update last. Members the snapshot does not carry throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public class CollectGridView : CollectView, IGridView
	{
		private bool allowPaging;
		private ReadOnlyCollection<IGridViewColumn> columns;
		private CollectGridViewContentPanel contentPanel;
		private List<string> extraRequiredFieldNames;
		private bool mustBeUpdated;
		private ReadOnlyCollection<IGridViewSelectedRowOperation> selectedRowOperations;

		private PageRange pagesToDisplay;
		private int pageSize;
		private bool persistData;
		private CollectGridViewPendingPanel pendingPanel;
		private int pendingOperationId;
		private int sizeLimit;
		private GridViewSortOptions sortingOptions;
		private bool wereParametersChanged;
		/// <summary>
		/// Set by Update and read only in PassChanges, which then calls the target's Update.
		/// </summary>
		private bool updateCalled;
		private HashSet<string> fetchedObjectTypes;
		private bool displaySelectedRowOperations;

		public CollectGridView(IGridView prototype)
			: base(prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			this.allowPaging = prototype.AllowPaging;

			List<IGridViewColumn> columns = new List<IGridViewColumn>();
			// Select-row columns get the subclass so their selection state and ClearSelection are
			// kept; PassChanges later casts every column to CollectGridViewColumn, which holds
			// because only these two types are created here.
			foreach (IGridViewColumn column in prototype.Columns)
			{
				IGridViewSelectRowColumn selectRowColumn = column as IGridViewSelectRowColumn;
				CollectGridViewColumn newColumn;
				if (selectRowColumn != null)
					newColumn = new CollectGridViewSelectRowColumn(selectRowColumn);
				else
					newColumn = new CollectGridViewColumn(column);
				columns.Add(newColumn);
			}
			this.columns = columns.AsReadOnly();

			this.contentPanel = new CollectGridViewContentPanel(prototype.ContentPanel);

			// Copied into a new list; PassChanges does not write the extra field names back.
			this.extraRequiredFieldNames = new List<string>(prototype.ExtraRequiredFieldNames);

			this.mustBeUpdated = prototype.MustBeUpdated;

			List<IGridViewSelectedRowOperation> operations = new List<IGridViewSelectedRowOperation>();
			foreach (IGridViewSelectedRowOperation operation in prototype.SelectedRowOperations)
			{
				CollectGridViewSelectedRowOperation newOperation = new CollectGridViewSelectedRowOperation(operation);
				operations.Add(newOperation);
			}
			this.selectedRowOperations = operations.AsReadOnly();

			this.pagesToDisplay = prototype.PagesToDisplay;
			this.pageSize = prototype.PageSize;
			this.persistData = prototype.PersistData;
			this.pendingPanel = new CollectGridViewPendingPanel(prototype.PendingPanel);
			this.pendingOperationId = prototype.PendingOperationId;
			this.sizeLimit = prototype.SizeLimit;
			this.sortingOptions = prototype.SortingOptions;
			this.wereParametersChanged = prototype.WereParametersChanged;
			// Fetched object type names are compared case-insensitively in the snapshot, so 'User'
			// and 'user' count as one entry.
			this.fetchedObjectTypes = new HashSet<string>(prototype.FetchedObjectTypes,
				StringComparer.OrdinalIgnoreCase);
			this.displaySelectedRowOperations = prototype.DisplaySelectedRowOperations;
		}

		/// <summary>
		/// Keeps a column's name, visibility, field names and selectivity; Title and WidthWeight
		/// are not carried, and this base PassChanges writes nothing to the target column.
		/// </summary>
		private class CollectGridViewColumn : IGridViewColumn
		{
			private string name;
			private bool visible;
			private bool isSelective;
			private IList<string> requiredFieldNames;
			private string exportFieldName;
			private ReadOnlyCollection<string> sortFieldNames;

			public CollectGridViewColumn(IGridViewColumn prototype)
			{
				this.name = prototype.Name;
				this.visible = prototype.Visible;
				// The list returned by the prototype is stored as-is, without copying.
				this.requiredFieldNames = prototype.GetRequiredFieldNames();
				this.exportFieldName = prototype.ExportFieldName;
				this.isSelective = prototype.IsSelective;
				this.sortFieldNames = prototype.SortFieldNames;
			}

			public string Name
			{
				get { return this.name; }
			}

			public bool Visible
			{
				get { return this.visible; }
				set { this.visible = value; }
			}

			public bool IsSelective
			{
				get { return this.isSelective; }
				set { throw new NotSupportedException(); }
			}

			public int WidthWeight
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public string Title
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public string ExportFieldName
			{
				get { return this.exportFieldName; }
			}

			public ReadOnlyCollection<string> SortFieldNames
			{
				get { return this.sortFieldNames; }
			}

			public IList<string> GetRequiredFieldNames()
			{
				return this.requiredFieldNames;
			}

			public virtual void PassChanges(IGridViewColumn target)
			{
			}
		}

		/// <summary>
		/// Carries one selected-row operation: its visibility, configuration parameters and, when
		/// the operation must be executed, an executor obtained from the prototype at construction.
		/// </summary>
		private class CollectGridViewSelectedRowOperation : IGridViewSelectedRowOperation
		{
			private bool mustBeExecuted;
			private IGridViewSelectedRowOperationExecutor executor;
			private object executionResult;
			private Configuration.OperationParametersBaseElement configurationParameters;
			private bool visible;

			private GridViewOperationAdjustUIContext adjustUIContext;

			public CollectGridViewSelectedRowOperation(IGridViewSelectedRowOperation prototype)
			{
				this.configurationParameters = prototype.ConfigurationParameters;
				this.mustBeExecuted = prototype.MustBeExecuted;
				// When MustBeExecuted is false no executor is created, so CreateExecutor below
				// returns null for that operation.
				if (prototype.MustBeExecuted)
					this.executor = prototype.CreateExecutor();
				this.visible = prototype.Visible;
			}

			public Configuration.OperationParametersBaseElement ConfigurationParameters
			{
				get { return this.configurationParameters; }
				set { this.configurationParameters = value; }
			}

			public bool DisplayedInMoreActions
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public bool Visible
			{
				get { return this.visible; }
				set { this.visible = value; }
			}

			public string Title
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public bool MustBeExecuted
			{
				get { return this.mustBeExecuted; }
			}

			public void AcceptExecutionResult(object result)
			{
				this.executionResult = result;
			}

			public IGridViewSelectedRowOperationExecutor CreateExecutor()
			{
				return this.executor;
			}

			public void Init(object initData)
			{
				throw new NotSupportedException();
			}

			public void AdjustUI(GridViewOperationAdjustUIContext context)
			{
				if (context == null)
					throw new ArgumentNullException("context");
				// Can't modify this.executor because it may not be the
				// same object that operation instance uses.
				this.adjustUIContext = context;
			}

			public void PassChanged(IGridViewSelectedRowOperation target)
			{
				// Visibility is always written; the execution result and UI context are passed
				// only when AcceptExecutionResult or AdjustUI stored a non-null value.
				target.Visible = this.visible;
				if (this.executionResult != null)
					target.AcceptExecutionResult(this.executionResult);
				if (this.adjustUIContext != null)
					target.AdjustUI(this.adjustUIContext);
			}
		}

		/// <summary>
		/// Adds selection state to a column; the selected keys are copied into a new list, and of
		/// the selection only a ClearSelection call is replayed onto the target.
		/// </summary>
		private class CollectGridViewSelectRowColumn : CollectGridViewColumn, IGridViewSelectRowColumn
		{
			private bool clearSelectionCalled;
			private List<string> selectedRowKeys;
			private bool allRowsSelected;

			public CollectGridViewSelectRowColumn(IGridViewSelectRowColumn prototype)
				: base(prototype)
			{
				this.selectedRowKeys = new List<string>(prototype.SelectedRowKeys);
				this.allRowsSelected = prototype.AllRowsSelected;
			}

			public bool AllRowsSelected
			{
				get { return this.allRowsSelected; }
			}

			public ICollection<string> SelectedRowKeys
			{
				get { return this.selectedRowKeys; }
			}

			public void ClearSelection()
			{
				this.clearSelectionCalled = true;
			}

			public override void PassChanges(IGridViewColumn target)
			{
				IGridViewSelectRowColumn selectRowTarget = target as IGridViewSelectRowColumn;
				// Targets that are not select-row columns are left untouched.
				if (selectRowTarget == null)
					return;
				if (this.clearSelectionCalled)
					selectRowTarget.ClearSelection();
			}
		}

		/// <summary>
		/// Base of the panel collectors: visibility is copied in and always written back, so every
		/// panel reached during PassChanges gets Visible set even when it never changed.
		/// </summary>
		private class CollectGridViewChildPanel : IGridViewChildPanel
		{
			private bool visible;

			public CollectGridViewChildPanel(IGridViewChildPanel prototype)
			{
				this.visible = prototype.Visible;
			}

			public bool Visible
			{
				get { return this.visible; }
				set { this.visible = value; }
			}

			public virtual void PassChanges(IGridViewChildPanel target)
			{
				target.Visible = this.visible;
			}
		}

		/// <summary>
		/// Root of the content panel tree: after its own visibility it passes changes to the empty,
		/// non-empty and not-initialized children of the target's content panel.
		/// </summary>
		private class CollectGridViewContentPanel : CollectGridViewChildPanel, IGridViewContentPanel
		{
			private CollectGridViewChildPanel emptyContentPanel;
			private CollectGridViewNonEmptyContentPanel nonEmptyContentPanel;
			private CollectGridViewChildPanel notInitializedPanel;

			public CollectGridViewContentPanel(IGridViewContentPanel prototype)
				: base(prototype)
			{
				this.emptyContentPanel = new CollectGridViewChildPanel(prototype.EmptyContentPanel);
				this.nonEmptyContentPanel = new CollectGridViewNonEmptyContentPanel(prototype.NonEmptyContentPanel);
				this.notInitializedPanel = new CollectGridViewChildPanel(prototype.NotInitializedPanel);
			}

			public IGridViewChildPanel EmptyContentPanel
			{
				get { return this.emptyContentPanel; }
			}

			public IGridViewNonEmptyContentPanel NonEmptyContentPanel
			{
				get { return this.nonEmptyContentPanel; }

			}

			public IGridViewChildPanel NotInitializedPanel
			{
				get { return this.notInitializedPanel; }
			}

			public override void PassChanges(IGridViewChildPanel target)
			{
				base.PassChanges(target);

				IGridViewContentPanel contentTarget = target as IGridViewContentPanel;
				// A target of another kind gets only its visibility.
				if (contentTarget == null)
					return;

				this.emptyContentPanel.PassChanges(contentTarget.EmptyContentPanel);
				this.nonEmptyContentPanel.PassChanges(contentTarget.NonEmptyContentPanel);
				this.notInitializedPanel.PassChanges(contentTarget.NotInitializedPanel);
			}
		}

		private class CollectGridViewNonEmptyContentPanel : CollectGridViewChildPanel, IGridViewNonEmptyContentPanel
		{
			private CollectGridViewPagingPanel pagingPanel;
			/// <summary>
			/// Null until BindDataRows is called; rows are handed to the target only if they were
			/// bound on the snapshot.
			/// </summary>
			private IEnumerable<GridViewRowDataItem> dataRows;

			public CollectGridViewNonEmptyContentPanel(IGridViewNonEmptyContentPanel prototype)
				: base(prototype)
			{
				this.pagingPanel = new CollectGridViewPagingPanel(prototype.PagingPanel);
			}

			public IGridViewPagingPanel PagingPanel
			{
				get { return this.pagingPanel; }
			}

			public void BindDataRows(IEnumerable<GridViewRowDataItem> dataSource)
			{
				if (dataSource == null)
					throw new ArgumentNullException("dataSource");
				this.dataRows = dataSource;
			}

			public override void PassChanges(IGridViewChildPanel target)
			{
				base.PassChanges(target);

				IGridViewNonEmptyContentPanel targetPanel = target as IGridViewNonEmptyContentPanel;
				if (targetPanel == null)
					return;

				// The paging panel, and through it the page bar and show-more panels, is updated
				// before the rows are bound.
				pagingPanel.PassChanges(targetPanel.PagingPanel);
				if (this.dataRows != null)
					targetPanel.BindDataRows(this.dataRows);
			}
		}

		private class CollectGridViewPagingPanel : CollectGridViewChildPanel, IGridViewPagingPanel
		{
			private CollectGridViewPageBarPanel pageBarPanel;
			private CollectGridViewChildPanel showMorePanel;
			private ReadOnlyCollection<int> possiblePageSizes;

			public CollectGridViewPagingPanel(IGridViewPagingPanel prototype)
				: base(prototype)
			{
				this.pageBarPanel = new CollectGridViewPageBarPanel(prototype.PageBarPanel);
				this.showMorePanel = new CollectGridViewChildPanel(prototype.ShowMorePanel);
				// ReadOnlyCollection wraps the prototype's list rather than copying it, so later
				// changes to that list show through; page sizes are not passed back.
				this.possiblePageSizes = new ReadOnlyCollection<int>(prototype.PossiblePageSizes);
			}

			public IGridViewPageBarPanel PageBarPanel
			{
				get { return this.pageBarPanel; }
			}

			public IGridViewChildPanel ShowMorePanel
			{
				get { return this.showMorePanel; }
			}

			public IList<int> PossiblePageSizes
			{
				get { return this.possiblePageSizes; }
			}

			public override void PassChanges(IGridViewChildPanel target)
			{
				base.PassChanges(target);

				IGridViewPagingPanel targetPanel = target as IGridViewPagingPanel;
				if (targetPanel == null)
					return;

				this.pageBarPanel.PassChanges(targetPanel.PageBarPanel);
				this.showMorePanel.PassChanges(targetPanel.ShowMorePanel);

			}
		}

		private class CollectGridViewPageBarPanel : CollectGridViewChildPanel, IGridViewPageBarPanel
		{
			/// <summary>
			/// Null until BindDataItems is called; only then does the target receive page bar
			/// items.
			/// </summary>
			private IList<PageBarDataItem> dataItems;

			public CollectGridViewPageBarPanel(IGridViewPageBarPanel prototype)
				: base(prototype)
			{
			}

			public void BindDataItems(IList<PageBarDataItem> dataSource)
			{
				if (dataSource == null)
					throw new ArgumentNullException("dataSource");
				this.dataItems = dataSource;
			}

			public override void PassChanges(IGridViewChildPanel target)
			{
				base.PassChanges(target);

				IGridViewPageBarPanel targetPanel = target as IGridViewPageBarPanel;
				if (targetPanel == null)
					return;

				if (this.dataItems != null)
					targetPanel.BindDataItems(this.dataItems);
			}
		}

		private class CollectGridViewPendingPanel : CollectGridViewChildPanel, IGridViewPendingPanel
		{
			/// <summary>
			/// Holds the last status bound; while null the target's status is left alone.
			/// </summary>
			private PendingOperationStatus pendingOperationStatus;

			public CollectGridViewPendingPanel(IGridViewPendingPanel prototype)
				: base(prototype)
			{
			}

			public void BindPendingOperationStatus(PendingOperationStatus status)
			{
				if (status == null)
					throw new ArgumentNullException("status");
				this.pendingOperationStatus = status;
			}

			public override void PassChanges(IGridViewChildPanel target)
			{
				base.PassChanges(target);

				IGridViewPendingPanel targetPanel = target as IGridViewPendingPanel;
				if (targetPanel == null)
					return;

				if (this.pendingOperationStatus != null)
					targetPanel.BindPendingOperationStatus(this.pendingOperationStatus);
			}
		}

		public bool AllowPaging
		{
			get { return this.allowPaging; }
		}

		public ICollection<IGridViewColumn> Columns
		{
			get { return this.columns; }
		}

		public IGridViewContentPanel ContentPanel
		{
			get { return this.contentPanel; }
		}

		public ICollection<string> ExtraRequiredFieldNames
		{
			get { return this.extraRequiredFieldNames; }
		}

		public bool MustBeUpdated
		{
			get { return this.mustBeUpdated; }
		}

		public ICollection<IGridViewSelectedRowOperation> SelectedRowOperations
		{
			get { return this.selectedRowOperations; }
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

		public bool PersistData
		{
			get { return this.persistData; }
		}

		public IGridViewPendingPanel PendingPanel
		{
			get { return this.pendingPanel; }
		}

		public int PendingOperationId
		{
			get { return this.pendingOperationId; }
			set { this.pendingOperationId = value; }
		}

		public int SizeLimit
		{
			get { return this.sizeLimit; }
			set { this.sizeLimit = value; }
		}

		public GridViewSortOptions SortingOptions
		{
			get { return this.sortingOptions; }
			set { this.sortingOptions = value; }
		}

		public bool WereParametersChanged
		{
			get { return this.wereParametersChanged; }
		}

		public HashSet<string> FetchedObjectTypes
		{
			get { return this.fetchedObjectTypes; }
		}

		public bool DisplaySelectedRowOperations
		{
			get { return this.displaySelectedRowOperations; }
			set { this.displaySelectedRowOperations = value; }
		}


		/// <summary>
		/// Only records the call; the target's Update runs at the end of PassChanges.
		/// </summary>
		public void Update()
		{
			this.updateCalled = true;
		}

		public override void PassChanges(IView targetView)
		{
			base.PassChanges(targetView);

			// Throws InvalidCastException unless the target is an IGridView; AllowPaging,
			// PersistData, MustBeUpdated, WereParametersChanged and the extra field names are
			// read-only here and are not written.
			IGridView target = (IGridView)targetView;
			target.PagesToDisplay = this.pagesToDisplay;
			target.PageSize = this.pageSize;
			target.PendingOperationId = this.pendingOperationId;
			target.SortingOptions = this.sortingOptions;
			target.SizeLimit = this.sizeLimit;
			// Clear then UnionWith replaces the contents of the target's set with the snapshot's
			// while keeping the target set's own comparer.
			target.FetchedObjectTypes.Clear();
			target.FetchedObjectTypes.UnionWith(this.fetchedObjectTypes);
			target.DisplaySelectedRowOperations = this.displaySelectedRowOperations;

			using (IEnumerator<IGridViewColumn> columnsEnumerator = this.Columns.GetEnumerator())
			using (IEnumerator<IGridViewColumn> targetColumnsEnumerator = target.Columns.GetEnumerator())
			{
				// Columns are matched by position and the loop stops at the shorter list: 5
				// snapshot columns against 4 target columns passes changes for the first 4 only.
				while (columnsEnumerator.MoveNext() && targetColumnsEnumerator.MoveNext())
				{
					((CollectGridViewColumn)columnsEnumerator.Current).PassChanges(
						targetColumnsEnumerator.Current);
				}
			}

			using (IEnumerator<IGridViewSelectedRowOperation> operationsEnumerator = this.SelectedRowOperations.GetEnumerator())
			using (IEnumerator<IGridViewSelectedRowOperation> targetOperationEnumerator = target.SelectedRowOperations.GetEnumerator())
			{
				// Operations are matched the same way, by position up to the shorter list; the
				// cast holds because the constructor creates only
				// CollectGridViewSelectedRowOperation instances.
				while (operationsEnumerator.MoveNext() && targetOperationEnumerator.MoveNext())
				{
					((CollectGridViewSelectedRowOperation)operationsEnumerator.Current).PassChanged(
						targetOperationEnumerator.Current);
				}
			}

			// Pending panel first, then the content panel tree from its root down.
			this.pendingPanel.PassChanges(target.PendingPanel);
			this.contentPanel.PassChanges(target.ContentPanel);

			// Update comes after every other value has been written, so it runs against the fully
			// updated target.
			if (this.updateCalled)
				target.Update();
		}
	}
}
