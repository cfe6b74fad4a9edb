/*
 * Base for executors that run one operation over selected grid rows and report the outcome.
 * Prepare binds the grid view and starts a fresh result list, so it must come before ProcessRow
 * and Finish, which both rely on them. Subclasses add results per row. Finish passes them to
 * DisplayOperationResults, which shows a single result, a generic success summary or a batch.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public abstract class GridViewSelectedRowOperationExecutor : IGridViewSelectedRowOperationExecutor
	{
		private List<OperationResult> operationResults;
		private IGridView view;
		/// <summary>
		/// Stays false unless a subclass sets it through the protected setter.
		/// </summary>
		private bool stopExecuting = false;

		public abstract bool ContinueIfOperationLeft
		{
			get;
		}

		public abstract string StatusMessage
		{
			get;
		}

		public bool StopExecuting
		{
			get { return this.stopExecuting; }
			protected set { this.stopExecuting = value; }
		}

		public abstract ICollection<string> GetRequiredFieldNames();

		public virtual void Prepare(IGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			// A new list on each call keeps results from an earlier run out of the next one.
			this.operationResults = new List<OperationResult>();
			this.view = gridView;
		}

		public abstract void ProcessRow(GridViewRowDataItem rowDataItem);

		public virtual object Finish()
		{
			DisplayOperationResults();
			return null;
		}

		protected IGridView View
		{
			get { return this.view; }
		}

		protected IList<OperationResult> OperationResults
		{
			get { return this.operationResults; }
		}

		protected virtual bool SubstituteSuccessResults
		{
			get { return true; }
		}

		protected virtual void DisplayOperationResults()
		{
			if (this.operationResults.Count == 0)
			{
				return;
			}
			
			// A single result is shown as is, even when SubstituteSuccessResults is true.
			if (this.operationResults.Count == 1)
			{
				View.Page.DisplayResult(this.operationResults[0]);
				return;
			}
			
			// Substitute success results with summary message only in case the feature
			// is enabled by SubstituteSuccessResults and:
			// * All statuses are of Success type.
			// * All results have no inner messages.
			bool substituteSuccessResults = this.SubstituteSuccessResults;
			foreach (OperationResult result in this.operationResults)
			{
				// One non-Success result or any inner message turns substitution off. For example,
				// five successes where one carries an inner message are shown in full as a batch.
				if (result.ResultType != OperationResultType.Success || result.InnerMessages.Count > 0)
				{
					substituteSuccessResults = false;
					break;
				}
			}

			if (substituteSuccessResults)
			{
				OperationResult result = OperationResult.CreateSuccessOperationResult(null);
				View.Page.DisplayResult(result);
				return;
			}

			// * In other cases show them all.
			BatchOperationResult batchOperationResult = new BatchOperationResult(operationResults);
			View.Page.DisplayResult(batchOperationResult);
		}
	}
}
