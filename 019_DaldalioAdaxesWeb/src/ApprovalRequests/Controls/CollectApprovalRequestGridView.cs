/*
 * Holds a detached copy of an approval-request grid's state. On top of the general grid snapshot,
 * it copies the approval state, grid type, search cookie and search filter from the prototype and
 * records calls to the Save methods. PassChanges lets the base class replay the grid's own changes
 * first, then writes back only the values that were saved.
 */
using System;

using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Web.ApprovalRequests.Controls
{
	internal class CollectApprovalRequestGridView : CollectGridView, IApprovalRequestGridView
	{
		private ADM_APPROVALSTATE_ENUM state;
		private ApprovalRequestGridType gridType;
		private byte[] searchCookie;
		/// <summary>
		/// Set only by SaveSearchCookie, so the cookie is written back only after a save, even one
		/// that stored null.
		/// </summary>
		private bool searchCookieChanged;
		private string searchFilter;
		private bool searchFilterChanged;

		public CollectApprovalRequestGridView(IApprovalRequestGridView prototype)
			: base(prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			this.state = prototype.State;
			this.gridType = prototype.GridType;
			this.searchCookie = prototype.LoadSearchCookie();
			this.searchFilter = prototype.LoadSearchFilter();
		}

		public ADM_APPROVALSTATE_ENUM State
		{
			get { return this.state; }
		}

		public ApprovalRequestGridType GridType
		{
			get { return this.gridType; }
		}

		public byte[] LoadSearchCookie()
		{
			return this.searchCookie;
		}

		public void SaveSearchCookie(byte[] value)
		{
			this.searchCookie = value;
			this.searchCookieChanged = true;
		}

		public string LoadSearchFilter()
		{
			return this.searchFilter;
		}

		public void SaveSearchFilter(string value)
		{
			this.searchFilter = value;
			this.searchFilterChanged = true;
		}

		public override void PassChanges(IView targetView)
		{
			if (targetView == null)
				throw new ArgumentNullException("targetView");

			base.PassChanges(targetView);

			// The cast throws InvalidCastException unless the target also implements
			// IApprovalRequestGridView.
			IApprovalRequestGridView target = (IApprovalRequestGridView)targetView;
			if (this.searchCookieChanged)
				target.SaveSearchCookie(this.searchCookie);
			if (this.searchFilterChanged)
				target.SaveSearchFilter(this.searchFilter);
		}
	}
}
