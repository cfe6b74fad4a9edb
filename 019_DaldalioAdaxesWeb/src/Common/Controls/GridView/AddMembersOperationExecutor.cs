/*
 * Adds every member in a fixed list of paths to the group behind each selected grid row, producing
 * one operation result per member per row. For each row, ProcessRow binds to the row's directory
 * object and checks that it is a group, then hands the addition to a helper. A bind failure or a
 * target that is not a group becomes an error result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using PersistentObjects = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Resources = Daldalio.Adaxes.Web.Resources;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	/// <summary>
	/// Determines the algorithm for adding members.
	/// </summary>
	public class AddMembersOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// No row fields are requested, because the group is bound from the row's directory object
		/// path.
		/// </summary>
		private static readonly string[] requiredFieldNames = new string[0];

		/// <summary>
		/// The collection is kept as passed and used unchanged for every row.
		/// </summary>
		private ReadOnlyCollection<string> memberPaths;

		public AddMembersOperationExecutor(ReadOnlyCollection<string> selectedMemberPaths)
		{
			this.memberPaths = selectedMemberPaths;
		}

		protected override bool SubstituteSuccessResults { get { return false; } }

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
				throw new ArgumentNullException("rowDataItem");

			// Rows that are not directory rows are skipped without adding any result.
			DirectoryGridViewRowDataItem dataItem = rowDataItem as DirectoryGridViewRowDataItem;
			if (dataItem == null)
				return;

			// Example: three member paths and two selected rows give six results.
			foreach (string memberPath in memberPaths)
			{
				OperationResult result = AddMember(dataItem, memberPath);
				OperationResults.Add(result);
			}
		}

		private OperationResult AddMember(DirectoryGridViewRowDataItem dataItem, string memberPath)
		{
			if (memberPath == null)
				throw new ArgumentNullException("memberPath");

			AdsPath groupAdsPath = dataItem.DirectoryObject.Path;
			string groupName = AdsiHelper.GetObjectFullName(groupAdsPath);
			// This label names the error results produced below.
			string actionName = String.Format(CultureInfo.CurrentCulture, Resources.Strings.AddToTemplate, groupName);

			PersistentObjects.IADsGroup group;

			try
			{
				var target = AdmObjectFactory.GetObject<Daldalio.Adaxes.Interop.Adsi.IAdmTop>(groupAdsPath, View.Context, 0);
				group = target as PersistentObjects.IADsGroup;

				// A bound object that is not a group raises this exception; the catch below turns
				// it into an error result.
				if (group == null)
					throw new InvalidTargetObjectException(String.Format(CultureInfo.CurrentCulture, Resources.Strings.InvalidTargetToAddMemberTemplate, groupName));
			}
			catch (COMException ex)
			{
				return OperationResult.CreateErrorOperationResult(actionName, ex, null);
			}
			catch (InvalidTargetObjectException ex)
			{
				return OperationResult.CreateErrorOperationResult(actionName, ex, null);
			}

			// The result of the addition itself comes from the helper, which also builds any error
			// for it.
			return AdsiHelper.AddGroupMember(group, memberPath, null);
		}

		public override bool ContinueIfOperationLeft { get { return true; } }

		public override string StatusMessage
		{
			get { return Resources.Strings.AddingMembersToGroup; }
		}
	}
}
