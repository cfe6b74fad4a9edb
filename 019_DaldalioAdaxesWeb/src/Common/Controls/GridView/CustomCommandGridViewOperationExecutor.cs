/*
 * Runs one custom command on each selected directory object whose type is listed in the command
 * info and records one result per such row. A COM failure while binding or executing becomes an
 * error result, with operation info when the object was bound. Finish adds an error naming the
 * command if no row qualified.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public class CustomCommandGridViewOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		private static readonly string[] requiredFieldNames = new string[] { "objectClass" };

		private CustomCommandInfo customCommandInfo;

		public CustomCommandGridViewOperationExecutor(CustomCommandInfo customCommandInfo)
		{
			if (customCommandInfo == null)
			{
				throw new ArgumentNullException("customCommandInfo");
			}
			this.customCommandInfo = customCommandInfo;
		}

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		public override string StatusMessage
		{
			get { return String.Format(CultureInfo.CurrentCulture, Strings.ExecutingCustomCommandTemplate, customCommandInfo.Name); }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			DirectoryGridViewRowDataItem dataItem = rowDataItem as DirectoryGridViewRowDataItem;
			if (dataItem == null)
				return;

			// The type check uses the ObjectTypes collection's own comparison.
			if (!customCommandInfo.ObjectTypes.Contains(dataItem.DirectoryObject.ObjectType))
				return;

			OperationResult result;
			AdsPath userPath = dataItem.DirectoryObject.Path;
			// Starts as null so the catch can tell whether the bind succeeded before the failure.
			IAdmTop admObject = null;

			try
			{
				admObject = AdmObjectFactory.GetObject<IAdmTop>(userPath, View.Context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

				String admObjectDN;

				result = AdsiHelper.ExecuteCustomCommand(admObject, customCommandInfo.Id, out admObjectDN);

			}
			catch (COMException ex)
			{
				IAdmOperationInfo opInfo = null;
				if (admObject != null)
				{
					// Reached only when binding succeeded and the command itself failed.
					opInfo = AdsiHelper.GetLastOperationInfo(admObject);
				}
				result = OperationResult.CreateErrorOperationResult(ex, opInfo);
			}



			OperationResults.Add(result);
		}

		public override object Finish()
		{
			// No results means that no row had a type the command supports.
			if (OperationResults.Count == 0)
			{
				string message = String.Format(CultureInfo.CurrentCulture, Strings.NoneObjCustomCommandTemplate, customCommandInfo.Name);

				OperationResult result = new OperationResult(message, OperationResultType.Error);
				OperationResults.Add(result);
			}

			return base.Finish();
		}
	}
}
