/*
 * Fills each approval-request grid cell with a RequestApproversViewer bound to the row's key, and
 * chooses which of its links to show from the parent grid's state and the site configuration. The
 * column has no script type, sort fields, export field or required fields, so it adds nothing to
 * client script, sorting or export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls
{
	public class RequestApproversColumn : GridViewColumn
	{
		protected override string ScriptTypeName
		{
			get => null;
		}

		protected override ReadOnlyCollection<string> SortFieldNames
		{
			get => null;
		}

		public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem) {
			if (cell == null) { throw new ArgumentNullException("cell"); }
			if (dataItem == null) { throw new ArgumentNullException("dataItem"); }

			RequestApproversViewer viewer = new RequestApproversViewer();
			viewer.ID = "ApproversViewer";
			cell.Controls.Add(viewer);

			viewer.Text = global::Resources.ApprovalRequestsStrings.View;
			viewer.ApprovalRequestId = dataItem.Key;

			ApprovalRequestGridView gridView = ParentGridView as ApprovalRequestGridView;
			if (gridView != null)
			{
				// The resend-notification link shows only when the grid lists pending requests. A
				// parent that is not an ApprovalRequestGridView never shows it.
				viewer.ShowSendNotificationLink =
						(gridView.State == Interop.Adsi.ApprovalRequests.ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);
			}
			else
			{
				viewer.ShowSendNotificationLink = false;
			}

			// The mail links are hidden when the web interface configuration disables the sendMail
			// operation.
			viewer.ShowSendMailLinks = !ConfigurationHelper.IsOperationDisabled("sendMail", WebInterfaceSection.ReadOnlyInstance);
		}

		protected override IList<string> GetRequiredFieldNames() {
			return new string[0];
		}

		protected override string ExportFieldName
		{
			get => null;
		}
	}
}
