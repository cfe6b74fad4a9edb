/*
 * For each selected directory row, binds to the object, checks that it answers as an Exchange mail
 * object, and runs the subclass task on it, recording one result per processed object. Rows that
 * are not directory rows, have an unsupported class, fail to bind or fail the ping are skipped
 * without a result. If no result was recorded by the end, Finish adds an error so the user always
 * gets a message.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;
	
	/// <summary>
	/// Defines simple operation execution for a grid view selection entry being a directory object.
	/// It is assumed that the underlayng exchange task doesn't need an additional information 
	/// to complete its execution and operation result message is enough for operation reporting.
	/// </summary>
	public abstract class SimpleExchangeTaskOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// Only objectClass is requested, because the class check is the only row data used before
		/// binding.
		/// </summary>
		private static readonly string[] requiredPropertyNames = new string[] { "objectClass" };

		private static readonly HashSet<string> supportedObjectClasses = new HashSet<string>(
			new string[] { "group", "contact", "user", "inetOrgPerson" }, StringComparer.OrdinalIgnoreCase);

		public override bool ContinueIfOperationLeft
		{
			// True lets the caller go on with the rest of the work after this executor, unlike the
			// cross-page executors.
			get { return true; }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredPropertyNames;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			DirectoryGridViewRowDataItem gridRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;

			if (gridRowDataItem == null)
			{
				return;
			}

			IAdmExchangeMailOps exchangeObj;

			// Objects that fail binding are skipped silently, so the count of results can be less
			// than the number of selected rows.
			if (!this.TryBindToObject(gridRowDataItem.DirectoryObject, out exchangeObj))
			{
				return;
			}

			OperationResult operationResult = this.PerformExchangeTask(exchangeObj);
			OperationResults.Add(operationResult);
		}

		public override object Finish()
		{
			// An empty result list means no selected row supported the operation, so a single
			// error result is added.
			if (OperationResults.Count == 0)
			{
				OperationResult noElementsResult = new OperationResult(CommonStrings.NoSelectedObjectSupportOperation, OperationResultType.Error);
				OperationResults.Add(noElementsResult);
			}

			return base.Finish();
		}

		protected virtual HashSet<string> SupportedObjectClasses
		{
			get
			{
				return supportedObjectClasses;
			}
		}

		protected abstract OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj);

		protected virtual bool TryBindToObject(DirectoryObjectInfo objectInfo, out IAdmExchangeMailOps exchangeObj)
		{
			if (objectInfo == null)
			{
				throw new ArgumentNullException("objectInfo");
			}

			// Set first so that exchangeObj is null on every false return.
			exchangeObj = null;

			if (!this.SupportedObjectClasses.Contains(objectInfo.ObjectType))
			{
				return false;
			}

			IAdmTop adsiObject;

			// bind to object
			try
			{
				// The bind uses the current user's credentials; a COM failure here counts as an
				// unsupported object rather than an error.
				adsiObject = AdmObjectFactory.GetObject<IAdmTop>(objectInfo.Path,
					View.Context.CurrentUser.Credential, 0);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}

			IAdmExchangeMailOps tmpExchangeObj = adsiObject as IAdmExchangeMailOps;

			if (tmpExchangeObj != null)
			{
				try
				{
					// The ping checks that the Exchange object is usable; any exception turns it
					// into a rejection.
					tmpExchangeObj.Ping();
				}
				catch (Exception)
				{
					tmpExchangeObj = null;
				}
			}

			if (tmpExchangeObj == null)
			{
				return false;
			}

			exchangeObj = tmpExchangeObj;

			return true;
		}
	}
}
