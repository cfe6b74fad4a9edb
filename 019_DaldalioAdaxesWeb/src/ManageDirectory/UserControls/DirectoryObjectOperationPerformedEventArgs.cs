/*
 * Event data that pairs an operation result with the bound directory object it was performed on.
 * Both values are required and cannot be changed after construction.
 */
namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using System;
	using System.Web;
	using System.Web.UI;

	using Daldalio.Adaxes.Web.Common;

	public class DirectoryObjectOperationPerformedEventArgs : EventArgs
	{
		public DirectoryObjectOperationPerformedEventArgs(OperationResult operationResult,
			BoundDirectoryObjectInfo targetObjectInfo)
		{
			// Rejecting null here means handlers can read both properties without null checks.
			if (operationResult == null)
				throw new ArgumentNullException("operationResult");

			if (targetObjectInfo == null)
				throw new ArgumentNullException("targetObjectInfo");

			this.operationResult = operationResult;
			this.targetObjectInfo = targetObjectInfo;
		}

		public OperationResult OperationResult
		{
			get { return operationResult; }
		}

		public BoundDirectoryObjectInfo TargetObjectInfo
		{
			get { return targetObjectInfo; }
		}

		private OperationResult operationResult;
		private BoundDirectoryObjectInfo targetObjectInfo;
	}
}
