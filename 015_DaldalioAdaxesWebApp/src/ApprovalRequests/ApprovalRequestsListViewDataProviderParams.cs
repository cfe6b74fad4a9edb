/*
 * List view data provider parameters for approval requests, carrying an approval state and a list
 * view type, both plain read-write values.
 */
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests {

	public class ApprovalRequestsListViewDataProviderParams : ListViewDataProviderParams {

		public const string TypeName = "ApprovalRequests";

		/// <summary>
		/// Holds the enum's zero value until State is set.
		/// </summary>
		private ADM_APPROVALSTATE_ENUM state;
		private ApprovalRequestsListViewType listViewType;

		public ADM_APPROVALSTATE_ENUM State {
			get => state;
			set => state = value;
		}

		public ApprovalRequestsListViewType ListViewType {
			get => listViewType;
			set => listViewType = value;
		}
	}
}
