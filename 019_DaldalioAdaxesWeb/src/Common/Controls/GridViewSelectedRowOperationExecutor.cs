/*
 * Base class for operations applied to each selected grid row. The caller runs Prepare with the
 * grid, then ProcessRow for each fetched row, then Finish. Prepare must come first, because it
 * creates the result list and sets View. Subclasses add to OperationResults, and Finish shows
 * those results on the page and returns null.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public abstract class GridViewSelectedRowOperationExecutor : IGridViewSelectedRowOperationExecutor
    {
        private List<OperationResult> operationResults;
        private IGridView view;
        private bool stopExecuting;

        /// <summary>
        /// Subclasses set this to end the row loop after the current row; rows after it are not
        /// processed, but Finish still runs.
        /// </summary>
        public bool StopExecuting
        {
            get{return stopExecuting;}
            protected set {stopExecuting = value;}
        }

        public abstract bool ContinueIfOperationLeft {get;}

        public abstract string StatusMessage {get;}

        public virtual void Prepare(IGridView gridView)
        {
            if (gridView == null) {
                throw new ArgumentNullException("gridView");
            }
            this.operationResults = new List<OperationResult>();
            this.view = gridView;
        }

        public virtual object Finish()
        {
            DisplayOperationResults();
            return null;
        }

        public abstract ICollection<string> GetRequiredFieldNames();

        public abstract void ProcessRow(GridViewRowDataItem rowDataItem);

        protected IGridView View
        {
            get {return this.view;}
        }

        protected IList<OperationResult> OperationResults
        {
            get {return this.operationResults;}
        }

        /// <summary>
        /// No results shows nothing, and one result is shown as it is. For several results, a
        /// single plain success is shown only when every result succeeded with no inner messages;
        /// otherwise a batch result lists them all.
        /// </summary>
        protected virtual void DisplayOperationResults()
        {
            if (this.operationResults.Count == 0) {
                return;
            }
            if (this.operationResults.Count == 1) {
                this.View.Page.DisplayResult(operationResults[0]);
                return;
            }
            bool allSucceeded = true;
            foreach(OperationResult operationResult in this.operationResults) {
                if (operationResult.ResultType != OperationResultType.Success || operationResult.InnerMessages.Count != 0) {
                    allSucceeded = false;
                    break;
                }
            }
            if (allSucceeded) {
                OperationResult successResult = OperationResult.CreateSuccessOperationResult(null);
                this.View.Page.DisplayResult(successResult);
            }
            else {
                BatchOperationResult batchOperationResult = new BatchOperationResult(this.operationResults);
                this.View.Page.DisplayResult(batchOperationResult);
            }
        }
    }
}
