/*
 * Extends the shared grid view contract with what an approval request grid exposes: toggles for
 * its action buttons, drop-down list and selection checkboxes, a search base and filter, a
 * read-only state and grid kind, and the selected objects.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
	public interface IApprovalRequestGrid : IGridControl
	{
		bool DisplayApproveDenyButtons { get; set; }
		bool DisplayCancelButton { get; set; }		
		bool DisplayRequestTypeDropDownList { get; set; }
		bool DisplaySelectObjectCheckBoxes { get; set; }
		string SearchBaseObjectPath { get; set; }
		string SearchFilter { get; set; }
		ADM_APPROVALSTATE_ENUM State { get; }
		ApprovalRequestGridType Type { get; }

		ICollection<DirectoryObjectInfo> SelectedObjects { get; }
	}
}
