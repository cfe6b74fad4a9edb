/*
 * Provides a base for operations on user accounts picked from a grid; subclasses supply
 * ExecuteUserOperation and OperationNameTemplate. ProcessRow keeps only user and inetOrgPerson
 * rows, plus computer rows when CanBeExecutedOnComputer is true. For each kept row it binds the
 * object as IAdmUser, runs the operation and records the result. Finish adds an error if no row
 * was processed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public abstract class BaseUserOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		private static readonly string[] requiredFieldNames = new string[] { "objectClass" };

		/// <summary>
		/// Counts rows that produced a result, including error results; only a count of zero makes
		/// Finish add its error.
		/// </summary>
		int userProcessedCount;

		protected abstract string OperationNameTemplate
		{
			get;
		}

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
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

			if (!CanBeExecutedOn(dataItem.DirectoryObject))
				return;

			try
			{
				// Both bind and execution COM failures come back as error results, so only an
				// InvalidCastException, such as the IAdmUser cast failing, escapes to the catch
				// below.
				OperationResult result = CallUserOperation(dataItem);

				this.userProcessedCount++;
				this.OperationResults.Add(result);
			}
			catch (InvalidCastException)
			{
				// skipping the row if operation cannot be carried out in "raw adsi mode"
			}
			
		}

		public override object Finish()
		{
			if (userProcessedCount == 0)
			{
				OperationResult result = new OperationResult(Strings.NoneSelectedObjectUser, OperationResultType.Error);
				OperationResults.Add(result);
			}

			return base.Finish();
		}

		private OperationResult CallUserOperation(DirectoryGridViewRowDataItem dataItem)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException("dataItem");
			}

			IAdmUser admUser;
			AdsPath userPath = dataItem.DirectoryObject.Path;

			try
			{
				// The object is bound as IAdmTop and then cast; a failed cast throws
				// InvalidCastException, which ProcessRow treats as a skip.
				admUser = (IAdmUser)AdmObjectFactory.GetObject<IAdmTop>(userPath, View.Context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
			}
			catch (COMException ex)
			{
				// A bind failure is labelled by the subclass template formatted with the object's
				// full name.
				string operationName = string.Format(CultureInfo.CurrentCulture, OperationNameTemplate, AdsiHelper.GetObjectFullName(userPath));
				return OperationResult.CreateErrorOperationResult(operationName, ex, null);
			}


			try
			{
				return ExecuteUserOperation(admUser);
			}
			catch (COMException ex)
			{
				IAdmOperationInfo opInfo = null;
				if (admUser != null)
				{
					// The last operation info from the bound object is passed along to give the
					// error result context.
					opInfo = AdsiHelper.GetLastOperationInfo(admUser);
				}

				return OperationResult.CreateErrorOperationResult(ex, opInfo);
			}
		}

		/// <summary>
		/// Subclasses return true to let computer objects pass the type filter.
		/// </summary>
		protected virtual bool CanBeExecutedOnComputer
		{
			get { return false; }
		}

		private bool CanBeExecutedOn(DirectoryObjectInfo directoryObject)
		{
			// All three type checks ignore case.
			if (StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "user"))
				return true;

			if (StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "inetOrgPerson"))
				return true;

			if (CanBeExecutedOnComputer &&
				StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "computer"))
				return true;

			return false;
		}

		protected abstract OperationResult ExecuteUserOperation(IAdmUser user);
	}
}
