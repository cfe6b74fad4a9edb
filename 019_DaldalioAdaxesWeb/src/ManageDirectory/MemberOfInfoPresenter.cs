/*
 * Shows and changes the groups a directory object belongs to. LoadMembershipInfo turns the
 * object's group GUIDs into an LDAP filter that the view's grid runs. AddItems and RemoveItems
 * change membership from the group side: they add or remove the target's ADsPath in each chosen
 * group. Both loops collect one OperationResult per path, so a failing group does not stop the
 * rest, and pass the whole list to DisplayOperationsResult at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class MemberOfInfoPresenter : MembershipInfoPresenter
	{
		/// <summary>
		/// COM error code on which LoadMembershipInfo clears the grid filter and returns, instead
		/// of rethrowing.
		/// </summary>
		private const int PropertyNotFoundErrorCode = -2147463155;

		public MemberOfInfoPresenter(IMembershipInfoControl view) : base(view)
		{
		}

		public override string RemoveItemConfirmation
		{
			get
			{
				return string.Format(
					CultureInfo.CurrentCulture, 
					ManageDirectoryStrings.DeleteObjectFromGroupConfirmTemplate, 
					AdsiHelper.ExtractObjectName(((IADs)View.TargetObject).ADsPath));
			}
		}

		public override string RemoveItemsConfirmation
		{
			get
			{
				return string.Format(
					CultureInfo.CurrentCulture, 
					ManageDirectoryStrings.DeleteObjectFromGroupsConfirmTemplate,
					AdsiHelper.ExtractObjectName(((IADs) View.TargetObject).ADsPath));
			}
		}

		public override string ShowNestedCheckBoxText
		{
			get
			{
				return ManageDirectoryStrings.ShowIndirectMembership;
			}
		}

		public override void LoadMembershipInfo()
		{
			// ShowNested picks which of two GUID lists is read; everything after this handles both
			// the same way.
			string propertyName = View.ShowNested ? "adm-MemberOfGuid" : "adm-DirectMemberOfGuid";
			object[] memberOfGuids;
			try
			{
				memberOfGuids = (object[]) ((IADs) View.TargetObject).GetEx(propertyName);
			}
			catch (COMException ex)
			{
				// Any other COM failure propagates. Only this code ends with an empty filter and
				// no group clauses.
				if(ex.ErrorCode != PropertyNotFoundErrorCode)
				{
					throw;
				}
				View.GridSearchFilter = string.Empty;
				return;
			}

			StringBuilder searchFilter = new StringBuilder();
			searchFilter.Append("(&");
			searchFilter.Append(FilterBuilder.Create("objectCategory", "group"));

			// Caps the number of GUID clauses at the grid size limit. For example, a limit of 500
			// with 800 groups puts only the first 500 GUIDs in the filter.
			int length = Math.Min(WebConfig.Current.GridSizeLimit, memberOfGuids.Length);

			searchFilter.Append("(|");
			for(int i = 0; i < length; ++i)
			{
				// Each element of the GetEx result is cast to a byte array. The filter takes the
				// shape (&group-category(|guid1 guid2 ...)), matching any listed group.
				searchFilter.Append(FilterBuilder.Create("objectGuid", (byte[]) memberOfGuids[i]));
			}
			searchFilter.Append("))");
			View.GridSearchFilter = searchFilter.ToString();
		}

		public override void AddItems(ICollection<string> newItemPaths)
		{

			if (newItemPaths == null)
			{
				throw new ArgumentNullException("newItemPaths");
			}

			List<OperationResult> results = new List<OperationResult>();

			foreach (string newItemPath in newItemPaths)
			{
				IAdmTop groupObject = null;
				try
				{
					// Each group is opened with the current user's credential, so the change is
					// made under that identity.
					groupObject = AdmObjectFactory.GetObject<IAdmTop>(
						newItemPath,
						View.ExecutionContext.CurrentUser.Identity.Credential,
						0);

					IAdmGroup group = (IAdmGroup) groupObject;

					group.Add(((IADs) View.TargetObject).ADsPath);

					results.Add(new OperationResult((string) null,
						AdsiHelper.GetLastOperationInfo(groupObject)));
				}
				catch (COMException ex)
				{
					// If opening the group failed, there is no object to read last-operation info
					// from. Instead a message is built from the template with both canonical names
					// and the false flag.
					IAdmOperationInfo info;
					if (groupObject != null)
					{
						info = AdsiHelper.GetLastOperationInfo(groupObject);
					}
					else
					{
						string operationResult = String.Format(
							CultureInfo.CurrentCulture,
							ManageDirectoryStrings.AddMemberToGroupTemplate,
							BuildCanonicalName(((IADs) View.TargetObject).ADsPath),
							BuildCanonicalName(newItemPath));
						info = new AdmOperationInfo(operationResult, false);
					}

					// This one error code is recorded as a result with no exception attached,
					// unlike every other COM error here and in RemoveItems.
					if (ex.ErrorCode == ComHresult.FromWin32(8205))
					{
						results.Add(new OperationResult((string) null, info));
					}
					else
					{
						results.Add(new OperationResult(ex, info));
					}
				}
			}
			// Exceptions other than COMException, such as a failed cast to IAdmGroup, escape the
			// loop and skip this display.
			DisplayOperationsResult(results);
		}

		public override void RemoveItems(ICollection<string> removeItemPaths)
		{
			if (removeItemPaths == null)
			{
				throw new ArgumentNullException("removeItemPaths");
			}

			List<OperationResult> results = new List<OperationResult>();
			foreach (string removeItemPath in removeItemPaths)
			{
				IAdmTop groupObject = null;
				try
				{
					groupObject = AdmObjectFactory.GetObject<IAdmTop>(
						removeItemPath,
						View.ExecutionContext.CurrentUser.Identity.Credential,
						0);

					IAdmGroup group = (IAdmGroup) groupObject;
					group.Remove(((IADs) View.TargetObject).ADsPath);

					results.Add(new OperationResult((string) null,
						AdsiHelper.GetLastOperationInfo(groupObject)));
				}
				catch (COMException ex)
				{
					IAdmOperationInfo info;
					if (groupObject != null)
					{
						info = AdsiHelper.GetLastOperationInfo(groupObject);
					}
					else
					{
						string operationResult = String.Format(
							CultureInfo.CurrentCulture,
							ManageDirectoryStrings.RemoveMemberFromGroupTemplate,
							BuildCanonicalName(((IADs) View.TargetObject).ADsPath),
							BuildCanonicalName(removeItemPath));
						info = new AdmOperationInfo(operationResult, false);
					}

					results.Add(new OperationResult(ex, info));
				}
			}
			DisplayOperationsResult(results);
		}
	}
}
