/*
 * Adds each selected directory object to every group path given to the constructor and records one
 * result per object and group pair. Rows that are not directory rows, or whose class is not a
 * member class, are skipped without a result. A failure to bind a group becomes an error result
 * rather than an exception, so the remaining groups are still tried. Finish adds a single error
 * when no pair was attempted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public class AddToGroupOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		private static readonly string[] requiredFieldNames = new string[0];
		/// <summary>
		/// Matched case-insensitively against the row's object type; objects of any other class
		/// produce no result.
		/// </summary>
		private static readonly HashSet<string> MemberObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"user",
				"group",
				"contact",
				"inetOrgPerson",
				"computer"
			};

		ReadOnlyCollection<string> groupPaths;

		public AddToGroupOperationExecutor(ReadOnlyCollection<string> selectedGroupPaths)
		{ 
			this.groupPaths = selectedGroupPaths;
		}

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		protected override bool SubstituteSuccessResults
		{
			get { return false; }
		}

		public override string StatusMessage
		{
			get { return Strings.AddingMembersToGroup; }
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
			{
				return;
			}

			// schema class of the object being added to group
			if (MemberObjectTypes.Contains(dataItem.DirectoryObject.ObjectType))
			{
				// Example: two eligible rows and three groups give six results.
				foreach (string groupPath in groupPaths)
				{
					OperationResult result = AddToGroup(dataItem, groupPath);
					OperationResults.Add(result);
				}
			}
		}

		public override object Finish()
		{
			// No results means that no row was eligible or that no group paths were given.
			if (OperationResults.Count == 0)
			{
				OperationResult result = new OperationResult(Strings.NoSelectedObjectSupportOperation, OperationResultType.Error);
				OperationResults.Add(result);
			}

			return base.Finish();
		}

		/// <summary>
		/// objectPaths holds one group's path.
		/// </summary>
		private OperationResult AddToGroup(DirectoryGridViewRowDataItem dataItem, string objectPaths)
		{
			AdsPath pathToGroup = new AdsPath(objectPaths);
			IADsGroup admGroup;

			string pathToGroupFullName = AdsiHelper.GetObjectFullName(pathToGroup);
			string operationName = string.Format(CultureInfo.CurrentCulture, Strings.AddToTemplate, pathToGroupFullName);

			try
			{
				IAdmTop admTop = AdmObjectFactory.GetObject<IAdmTop>(pathToGroup, View.Context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
				// The bound object must support IADsGroup; otherwise the exception thrown below is
				// caught in this method and turned into an error result.
				admGroup = admTop as IADsGroup;
				if (admGroup == null)
				{
					throw new InvalidTargetObjectException(string.Format(CultureInfo.CurrentCulture, Strings.InvalidTargetToAddMemberTemplate, pathToGroupFullName));
				}
			}
			catch (COMException ex)
			{
				return OperationResult.CreateErrorOperationResult(operationName, ex, null);
			}
			catch (InvalidTargetObjectException ex)
			{
				return OperationResult.CreateErrorOperationResult(operationName, ex, null);
			}

			// The member's own path is passed as a string, and the helper's result becomes this
			// pair's result.
			return AdsiHelper.AddGroupMember(admGroup, dataItem.DirectoryObject.Path.ToString(), null);
		}

	}
}
