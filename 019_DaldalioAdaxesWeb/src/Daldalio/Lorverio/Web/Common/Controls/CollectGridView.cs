/*
 * Takes a detached snapshot of a grid view and later replays onto a real grid view the changes
 * made to that snapshot. The constructor copies the prototype's settings and rebuilds its columns,
 * selected-row operations and panel tree as private nested objects, each filled from its prototype
 * counterpart. Code working on the snapshot can set page, sorting and size values, toggle panel
 * visibility, bind data, clear row selection, record operation results or call Update, and those
 * calls change only local fields. PassChanges then walks the same tree against a target view: it
 * pushes scalar values, pairs columns and operations by position, recurses through the panels and
 * forwards Update last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Lorverio.Web.Configuration;

namespace Daldalio.Lorverio.Web.Common.Controls
{
    /// <summary>
    /// Implements IGridView on top of CollectView; everything it exposes comes from the prototype
    /// at construction time, and nothing reaches a real view until PassChanges runs.
    /// </summary>
    public class CollectGridView : CollectView, IGridView
    {
        #region Private fields
        private bool allowPaging;
        /// <summary>
        /// Snapshot columns in prototype order; the order matters because PassChanges pairs them
        /// with the target's columns by position.
        /// </summary>
        private ReadOnlyCollection<IGridViewColumn> columns;
        private CollectGridViewContentPanel contentPanel;
        private List<string> extraRequiredFieldNames;
        /// <summary>
        /// Copied for reading only; PassChanges never writes it back, nor allowPaging,
        /// parentViewName, persistData, wereParametersChanged or extraRequiredFieldNames.
        /// </summary>
        private bool mustBeUpdated;
        private ReadOnlyCollection<IGridViewSelectedRowOperation> selectedRowOperations;
        private PageRange pagesToDisplay;
        private int pageSize;
        private string parentViewName;
        private bool persistData;
        private CollectGridViewPendingPanel pendingPanel;
        private int pendingOperationId;
        private int sizeLimit;
        private GridSortOptions sortingOptions;
        private bool wereParametersChanged;

        /// <summary>
        /// Set by Update; PassChanges calls Update on the target only when this is true, so
        /// replaying a snapshot never triggers an update it did not request.
        /// </summary>
        private bool updateCalled;
        #endregion


        /// <summary>
        /// Builds new column, operation and panel objects so that state changes on this instance
        /// stay local until PassChanges.
        /// </summary>
        public CollectGridView(IGridView prototype)
            : base(prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            allowPaging = prototype.AllowPaging;
            List<IGridViewColumn> clonedColumns = new List<IGridViewColumn>();
            foreach (IGridViewColumn itemColumn in prototype.Columns)
            {
                IGridViewColumn clonedColumn;

                // Select-row columns get the subclass that can record ClearSelection; every other
                // column becomes a plain snapshot.
                IGridViewSelectRowColumn selectRowColumn = itemColumn as IGridViewSelectRowColumn;
                if (selectRowColumn != null)
                {
                    clonedColumn = new CollectGridViewSelectRowColumn(selectRowColumn);
                }
                else
                {
                    clonedColumn = new CollectGridViewColumn(itemColumn);
                }

                clonedColumns.Add(clonedColumn);
            }
            // Exposed as a read-only collection, so Columns.Add on the snapshot throws
            // NotSupportedException.
            columns = clonedColumns.AsReadOnly();

            contentPanel = new CollectGridViewContentPanel(prototype.ContentPanel);

            // A separate list: additions to ExtraRequiredFieldNames here do not reach the
            // prototype and are not passed back.
            extraRequiredFieldNames = new List<string>(prototype.ExtraRequiredFieldNames);

            mustBeUpdated = prototype.MustBeUpdated;

            {
                List<IGridViewSelectedRowOperation> clonedOps = new List<IGridViewSelectedRowOperation>();
                foreach (IGridViewSelectedRowOperation itemOp in prototype.SelectedRowOperations)
                {
                    // Each clone creates its executor up front when the prototype is marked for
                    // execution.
                    CollectGridViewSelectedRowOperation cloned = new CollectGridViewSelectedRowOperation(itemOp);
                    clonedOps.Add(cloned);
                }
                selectedRowOperations = clonedOps.AsReadOnly();
            }

            // Of the scalars copied from here on, PassChanges writes back pagesToDisplay,
            // pageSize, pendingOperationId, sizeLimit and sortingOptions.
            pagesToDisplay = prototype.PagesToDisplay;
            pageSize = prototype.PageSize;
            parentViewName = prototype.ParentViewName;
            persistData = prototype.PersistData;
            pendingPanel = new CollectGridViewPendingPanel(prototype.PendingPanel);
            pendingOperationId = prototype.PendingOperationId;
            sizeLimit = prototype.SizeLimit;
            sortingOptions = prototype.SortingOptions;
            wereParametersChanged = prototype.WereParametersChanged;
        }


        #region Nested type CollectGridViewColumn
        /// <summary>
        /// Column snapshot holding name, visibility, selectivity and the required field list; it
        /// keeps whatever list the prototype's GetRequiredFieldNames returned, without copying it.
        /// </summary>
        private class CollectGridViewColumn : IGridViewColumn
        {
            #region Private fields
            private string name;
            private bool visible;
            private bool isSelective;
            private IList<string> requiredFieldNames;
            #endregion

            public CollectGridViewColumn(IGridViewColumn prototype)
            {
                name = prototype.Name;
                visible = prototype.Visible;
                requiredFieldNames = prototype.GetRequiredFieldNames();
                isSelective = prototype.IsSelective;
            }

            #region IGridViewColumn members
            public string Name
            {
                get
                {
                    return name;
                }
            }

            /// <summary>
            /// Visible can be changed on the snapshot, but the base PassChanges does nothing, so a
            /// new value is not sent to the target column.
            /// </summary>
            public bool Visible
            {
                get
                {
                    return visible;
                }
                set
                {
                    visible = value;
                }
            }
            public bool IsSelective
            {
                get
                {
                    return isSelective;
                }
            }

            /// <summary>
            /// Snapshot columns cannot be reconfigured; the call always throws.
            /// </summary>
            public void Configure(GridViewColumnElement configElement)
            {
                throw new NotSupportedException();
            }

            public IList<string> GetRequiredFieldNames()
            {
                return requiredFieldNames;
            }

            #endregion

            /// <summary>
            /// Hook for PassChanges; plain columns have nothing to pass, and
            /// CollectGridViewSelectRowColumn overrides it.
            /// </summary>
            public virtual void PassChanges(IGridViewColumn target) { }
        }
        #endregion

        #region Nested type CollectGridViewSelectedRowOperation
        /// <summary>
        /// Operation snapshot that carries the executor and captures the execution result so
        /// PassChanged can deliver it to the target operation.
        /// </summary>
        private class CollectGridViewSelectedRowOperation : IGridViewSelectedRowOperation
        {
            #region Private fields
            private bool mustBeExecuted; 
            private IGridViewSelectedRowOperationExecutor executor;
            private object executionResult;
            #endregion

            public CollectGridViewSelectedRowOperation(IGridViewSelectedRowOperation prototype)
            {
                mustBeExecuted = prototype.MustBeExecuted;
                // When the prototype is not marked for execution no executor is created, so
                // CreateExecutor later returns null.
                if (prototype.MustBeExecuted)
                {
                    executor = prototype.CreateExecutor();
                }
            }

            #region IGridViewSelectedRowOperation members
            public bool MustBeExecuted
            {
                get
                {
                    return mustBeExecuted;
                }
            }

            /// <summary>
            /// Stores the result for PassChanged; a later call overwrites an earlier one, and a
            /// null result is treated as no result.
            /// </summary>
            public void AcceptExecutionResult(object result)
            {
                executionResult = result;
            }

            public IGridViewSelectedRowOperationExecutor CreateExecutor()
            {
                return executor;
            }

            public void Configure(GridViewSelectedRowOperationElement configElement)
            {
                throw new NotSupportedException();
            }
            #endregion

            /// <summary>
            /// Forwards the result only if one was accepted; otherwise the target operation is left
            /// untouched.
            /// </summary>
            public void PassChanged(IGridViewSelectedRowOperation target)
            {
                if (executionResult != null)
                {
                    target.AcceptExecutionResult(executionResult);
                }
            }
        }
        #endregion

        #region Nested type CollectGridViewSelectRowColumn
        /// <summary>
        /// Also records a ClearSelection request; the selected keys and the all-rows flag are
        /// copied for reading.
        /// </summary>
        private class CollectGridViewSelectRowColumn : CollectGridViewColumn, IGridViewSelectRowColumn
        {
            #region Private Fields
            private bool clearSelectionCalled;
            private bool allRowsSelected;
            private List<string> selectedRowKeys;
            #endregion

            public CollectGridViewSelectRowColumn(IGridViewSelectRowColumn prototype)
                : base(prototype)
            {
                // A copy of the keys: edits made through SelectedRowKeys stay in this list and are
                // not passed to the target.
                selectedRowKeys = new List<string>(prototype.SelectedRowKeys);
                allRowsSelected = prototype.AllRowsSelected;
            }

            #region IGridViewSelectRowColumn members
            public bool AllRowsSelected
            {
                get
                {
                    return allRowsSelected;
                }
            }

            public ICollection<string> SelectedRowKeys
            {
                get
                {
                    return selectedRowKeys;
                }
            }

            /// <summary>
            /// Only records the request; the target's ClearSelection runs later, during
            /// PassChanges.
            /// </summary>
            public void ClearSelection()
            {
                clearSelectionCalled = true;
            }
            #endregion

            public override void PassChanges(IGridViewColumn target)
            {
                // A target that is not a select-row column receives nothing, which happens when
                // columns paired by position differ in kind.
                IGridViewSelectRowColumn targetAsSelectRow = target as IGridViewSelectRowColumn;
                if (targetAsSelectRow == null)
                {
                    return;
                }

                if (clearSelectionCalled)
                {
                    targetAsSelectRow.ClearSelection();
                }
            }
        }
        #endregion

        #region Nested type CollectGridViewChildPanel
        /// <summary>
        /// Base panel snapshot holding only visibility; every other panel type derives from it.
        /// </summary>
        private class CollectGridViewChildPanel : IGridViewChildPanel
        {
            #region Private fields
            private bool visible;
            #endregion

            public CollectGridViewChildPanel(IGridViewChildPanel prototype)
            {
                visible = prototype.Visible;
            }

            #region IGridViewChildPanel members
            public bool Visible
            {
                get
                {
                    return visible;
                }
                set
                {
                    visible = value;
                }
            }
            #endregion

            /// <summary>
            /// Copies visibility unconditionally: the target's Visible is overwritten with the
            /// snapshot's value whether or not it was changed here.
            /// </summary>
            public virtual void PassChanges(IGridViewChildPanel target)
            {
                target.Visible = visible;
            }
        }
        #endregion

        #region Nested type CollectGridViewContentPanel
        /// <summary>
        /// Content panel snapshot whose three child panels (empty, non-empty, not-initialized) are
        /// built from the prototype's.
        /// </summary>
        private class CollectGridViewContentPanel : CollectGridViewChildPanel, IGridViewContentPanel
        {
            #region Private fields
            private CollectGridViewChildPanel emptyContentPanel;
            private CollectGridViewNonEmptyContentPanel nonEmptyContentPanel;
            private CollectGridViewChildPanel notInitializedPanel;
            #endregion

            public CollectGridViewContentPanel(IGridViewContentPanel prototype) : base(prototype)
            {
                emptyContentPanel = new CollectGridViewChildPanel(prototype.EmptyContentPanel);
                nonEmptyContentPanel = new CollectGridViewNonEmptyContentPanel(prototype.NonEmptyContentPanel);
                notInitializedPanel = new CollectGridViewChildPanel(prototype.NotInitializedPanel);
            }

            #region IGridViewContentPanel members
            public IGridViewChildPanel EmptyContentPanel
            {
                get
                {
                    return emptyContentPanel;
                }
            }
            public IGridViewNonEmptyContentPanel NonEmptyContentPanel
            {
                get
                {
                    return nonEmptyContentPanel;
                }
            }
            public IGridViewChildPanel NotInitializedPanel
            {
                get
                {
                    return notInitializedPanel;
                }
            }
            #endregion

            /// <summary>
            /// Passes its own visibility first, then recurses into each child; if the target is not
            /// a content panel, only visibility is passed.
            /// </summary>
            public override void PassChanges(IGridViewChildPanel target)
            {
                base.PassChanges(target);

                IGridViewContentPanel targetAsContentPanel = target as IGridViewContentPanel;
                if (targetAsContentPanel == null)
                {
                    return;
                }

                emptyContentPanel.PassChanges(targetAsContentPanel.EmptyContentPanel);
                nonEmptyContentPanel.PassChanges(targetAsContentPanel.NonEmptyContentPanel);
                notInitializedPanel.PassChanges(targetAsContentPanel.NotInitializedPanel);
            }
        }
        #endregion

        #region Nested type CollectGridViewNonEmptyContentPanel
        /// <summary>
        /// Holds the paging panel snapshot and the rows bound during loading.
        /// </summary>
        private class CollectGridViewNonEmptyContentPanel : CollectGridViewChildPanel, IGridViewNonEmptyContentPanel
        {
            #region Private fields
            private CollectGridViewPagingPanel pagingPanel;
            private IEnumerable<GridViewRowDataItem> dataRows;
            #endregion

            public CollectGridViewNonEmptyContentPanel(IGridViewNonEmptyContentPanel prototype) : base(prototype)
            {
                pagingPanel = new CollectGridViewPagingPanel(prototype.PagingPanel);
            }

            #region IGridViewNonEmptyContentPanel members
            public IGridViewPagingPanel PagingPanel
            {
                get
                {
                    return pagingPanel;
                }
            }

            public void BindDataRows(IEnumerable<GridViewRowDataItem> dataSource)
            {
                if (dataSource == null)
                {
                    throw new ArgumentNullException("dataSource");
                }

                // Keeps the enumerable reference without enumerating it; the same sequence is
                // bound to the target later, so a lazily evaluated source is not enumerated here.
                dataRows = dataSource;
            }
            #endregion

            public override void PassChanges(IGridViewChildPanel target)
            {
                base.PassChanges(target);

                IGridViewNonEmptyContentPanel targetAsNonEmptyContentPanel = target as IGridViewNonEmptyContentPanel;
                if (targetAsNonEmptyContentPanel == null)
                {
                    return;
                }

                pagingPanel.PassChanges(targetAsNonEmptyContentPanel.PagingPanel);
                
                // Rows are bound on the target only if BindDataRows was called on the snapshot;
                // otherwise the target's existing binding stays.
                if (dataRows != null)
                {
                    targetAsNonEmptyContentPanel.BindDataRows(dataRows);
                }
            }
        }
        #endregion

        #region Nested type CollectGridViewPagingPanel
        /// <summary>
        /// Paging panel snapshot with the page bar, the show-more panel and the allowed page sizes.
        /// </summary>
        private class CollectGridViewPagingPanel : CollectGridViewChildPanel, IGridViewPagingPanel
        {
            #region Private fields
            private CollectGridViewPageBarPanel pageBarPanel;
            private CollectGridViewChildPanel showMorePanel;

            private ReadOnlyCollection<int> possiblePageSizes;                       
            #endregion

            public CollectGridViewPagingPanel(IGridViewPagingPanel prototype) : base(prototype)
            {
                pageBarPanel = new CollectGridViewPageBarPanel(prototype.PageBarPanel);
                showMorePanel = new CollectGridViewChildPanel(prototype.ShowMorePanel);
                // Wraps the prototype's list rather than copying it, so PossiblePageSizes reflects
                // later changes to that list but rejects Add through this wrapper with
                // NotSupportedException.
                possiblePageSizes = new ReadOnlyCollection<int>(prototype.PossiblePageSizes);
                
            }

            #region IGridViewPagingPanel members
            public IGridViewPageBarPanel PageBarPanel
            {
                get
                {
                    return pageBarPanel;
                }
            }

            public IGridViewChildPanel ShowMorePanel
            {
                get
                {
                    return showMorePanel;
                }
            }

            public IList<int> PossiblePageSizes
            {
                get
                {
                    return possiblePageSizes;
                }
            }
            #endregion

            /// <summary>
            /// Page sizes are not passed back; only visibility and the two child panels are.
            /// </summary>
            public override void PassChanges(IGridViewChildPanel target)
            {
                base.PassChanges(target);

                IGridViewPagingPanel targetAsPagingPanel = target as IGridViewPagingPanel;
                if (targetAsPagingPanel == null)
                {
                    return;
                }

                pageBarPanel.PassChanges(targetAsPagingPanel.PageBarPanel);
                showMorePanel.PassChanges(targetAsPagingPanel.ShowMorePanel);
            }
        }
        #endregion

        #region Nested type CollectGridViewPageBarPanel
        /// <summary>
        /// Page bar snapshot; its items reach the target only if they were bound here.
        /// </summary>
        private class CollectGridViewPageBarPanel : CollectGridViewChildPanel, IGridViewPageBarPanel
        {
            #region Private fields
            private IList<PageBarDataItem> dataItems;
            #endregion

            public CollectGridViewPageBarPanel(IGridViewPageBarPanel prototype) : base(prototype)
            {
            }

            #region IGridViewPageBarPanel members
            public void BindDataItems(IList<PageBarDataItem> dataSource)
            {
                if (dataSource == null)
                {
                    throw new ArgumentNullException("dataSource");
                }

                dataItems = dataSource;
            }
            #endregion

            public override void PassChanges(IGridViewChildPanel target)
            {
                base.PassChanges(target);

                IGridViewPageBarPanel targetAsPageBarPanel = target as IGridViewPageBarPanel;
                if (targetAsPageBarPanel == null)
                {
                    return;
                }

                // A null dataItems means BindDataItems was never called, since that method rejects
                // null.
                if (dataItems != null)
                {
                    targetAsPageBarPanel.BindDataItems(dataItems);
                }
            }
        }
        #endregion

        #region Nested type CollectGridViewPendingPanel
        /// <summary>
        /// Pending panel snapshot that can capture an operation status for display on the target.
        /// </summary>
        private class CollectGridViewPendingPanel : CollectGridViewChildPanel, IGridViewPendingPanel
        {
            #region Private fields
            private PendingOperationStatus pendingOperationStatus;
            #endregion

            public CollectGridViewPendingPanel(IGridViewPendingPanel prototype) : base(prototype)
            {
            }

            #region IGridViewPendingPanel members
            public void BindPendingOperationStatus(PendingOperationStatus status)
            {
                if (status == null)
                {
                    throw new ArgumentNullException("status");
                }

                pendingOperationStatus = status;
            }
            #endregion

            public override void PassChanges(IGridViewChildPanel target)
            {
                base.PassChanges(target);

                IGridViewPendingPanel targetAsPendingPanel = target as IGridViewPendingPanel;
                if (targetAsPendingPanel == null)
                {
                    return;
                }

                // Status is forwarded only when one was bound; BindPendingOperationStatus rejects
                // null, so null here means none was bound.
                if (pendingOperationStatus != null)
                {
                    targetAsPendingPanel.BindPendingOperationStatus(pendingOperationStatus);
                }
            }
        }
        #endregion


        #region CollectGridViewControl members
        public bool AllowPaging
        {
            get
            {
                return allowPaging;
            }
        }

        public ICollection<IGridViewColumn> Columns
        {
            get
            {
                return columns;
            }
        }

        public IGridViewContentPanel ContentPanel
        {
            get
            {
                return contentPanel;
            }
        }

        public ICollection<string> ExtraRequiredFieldNames
        {
            get
            {
                return extraRequiredFieldNames;
            }
        }

        public bool MustBeUpdated
        {
            get
            {
                return mustBeUpdated;
            }
        }

        public ICollection<IGridViewSelectedRowOperation> SelectedRowOperations
        {
            get
            {
                return selectedRowOperations;
            }
        }

        /// <summary>
        /// The settable values in this region are the ones PassChanges copies to the target.
        /// </summary>
        public PageRange PagesToDisplay
        {
            get
            {
                return pagesToDisplay;
            }
            set
            {
                pagesToDisplay = value;
            }
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
            }
        }

        public string ParentViewName
        {
            get
            {
                return parentViewName;
            }
        }

        public bool PersistData
        {
            get
            {
                return persistData;
            }
        }

        public IGridViewPendingPanel PendingPanel
        {
            get
            {
                return pendingPanel;
            }
        }

        public int PendingOperationId
        {
            get
            {
                return pendingOperationId;
            }
            set
            {
                pendingOperationId = value;
            }
        }

        public int SizeLimit
        {
            get
            {
                return sizeLimit;
            }
            set
            {
                sizeLimit = value;
            }
        }

        public GridSortOptions SortingOptions
        {
            get
            {
                return sortingOptions;
            }
            set
            {
                sortingOptions = value;
            }
        }

        public bool WereParametersChanged
        {
            get
            {
                return wereParametersChanged;
            }
        }

        /// <summary>
        /// Defers the update: the target's Update is called at the end of PassChanges.
        /// </summary>
        public void Update()
        {
            updateCalled = true;
        }
        #endregion

        #region CollectView members
        /// <summary>
        /// Replays the snapshot onto targetView, which must implement IGridView; the cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        public override void PassChanges(IView targetView)
        {
            base.PassChanges(targetView);

            IGridView targetAsGridView = (IGridView)targetView;

            // Scalars are overwritten unconditionally, so the target gets the snapshot's values
            // even where they were never changed.
            targetAsGridView.PagesToDisplay = pagesToDisplay;
            targetAsGridView.PageSize = pageSize;
            targetAsGridView.PendingOperationId = pendingOperationId;
            targetAsGridView.SortingOptions = sortingOptions;
            targetAsGridView.SizeLimit = sizeLimit;
            
            // Columns are paired by position, and the loop stops at the shorter collection: with 5
            // snapshot columns and 4 target columns, the fifth is ignored.
            using (IEnumerator<IGridViewColumn> enumColumns = Columns.GetEnumerator())
            using (IEnumerator<IGridViewColumn> enumTargetColumns = targetAsGridView.Columns.GetEnumerator())
            {
                bool movedColumn, movedTargetColumn;
                while (true)
                {
                    movedColumn = enumColumns.MoveNext();
                    movedTargetColumn = enumTargetColumns.MoveNext();

                    // Both enumerators advance before the check, so neither collection is read
                    // past its end.
                    if (!movedColumn || !movedTargetColumn)
                    {
                        break;
                    }

                    ((CollectGridViewColumn)enumColumns.Current).PassChanges(enumTargetColumns.Current);
                }
            }

            // Selected-row operations are paired by position in the same way, and each one
            // forwards its accepted execution result.
            using (IEnumerator<IGridViewSelectedRowOperation> enumOps = SelectedRowOperations.GetEnumerator())
            using (IEnumerator<IGridViewSelectedRowOperation> enumTargetOps = targetAsGridView.SelectedRowOperations.GetEnumerator())
            {
                bool movedOp, movedTargetOp;
                while (true)
                {
                    movedOp = enumOps.MoveNext();
                    movedTargetOp = enumTargetOps.MoveNext();

                    if (!movedOp || !movedTargetOp)
                    {
                        break;
                    }

                    ((CollectGridViewSelectedRowOperation)enumOps.Current).PassChanged(enumTargetOps.Current);
                }
            }

            // Pending panel first, then the content tree; each applies visibility and any bound
            // data.
            pendingPanel.PassChanges(targetAsGridView.PendingPanel);
            contentPanel.PassChanges(targetAsGridView.ContentPanel);

            // Update comes last, so the target runs it after values, selections, results and panel
            // bindings have all been applied.
            if (updateCalled)
            {
                targetAsGridView.Update();
            }
        }
        #endregion
    }
}
