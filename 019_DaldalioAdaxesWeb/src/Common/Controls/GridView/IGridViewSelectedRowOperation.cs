/*
 * Defines an operation on selected grid rows and the executor it creates through CreateExecutor.
 * The executor is prepared against an IGridView, processes rows given as GridViewRowDataItem, and
 * finishes with an untyped object. AcceptExecutionResult and Init also take plain objects, so the
 * types passed between them are fixed only by matching implementations.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridViewSelectedRowOperation

	public interface IGridViewSelectedRowOperation
	{
		bool Visible { get; set; }
		bool DisplayedInMoreActions { get; set; }
		bool MustBeExecuted { get; }
		OperationParametersBaseElement ConfigurationParameters { get; set; }
        string Title { get; set; }

		void AcceptExecutionResult(object result);
		void AdjustUI(GridViewOperationAdjustUIContext context);
		IGridViewSelectedRowOperationExecutor CreateExecutor();
		void Init(object initData);
	}

	#endregion

	#region IGridViewSelectedRowOperationExecutor

	public interface IGridViewSelectedRowOperationExecutor
	{
		bool StopExecuting { get; }
		bool ContinueIfOperationLeft { get; }
		string StatusMessage { get; }

		ICollection<string> GetRequiredFieldNames();
		void Prepare(IGridView gridView);
		object Finish();
		void ProcessRow(GridViewRowDataItem rowDataItem);
	}

	#endregion
}
