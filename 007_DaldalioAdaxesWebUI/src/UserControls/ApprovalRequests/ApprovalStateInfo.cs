using System.Web;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Web.UI.UserControls.ApprovalRequests
{
	/// <summary>
	/// Contains a state information of the approval request.
	/// </summary>
	public class ApprovalStateInfo
	{
		/// <summary>
		/// The state of the approval request
		/// </summary>
		private ADM_APPROVALSTATE_ENUM state;

		/// <summary>
		/// The small icon of the approval request.
		/// </summary>
		private string smallIcon;

        /// <summary>
        /// The big icon of the approval request.
        /// </summary>
		private string bigIcon;

		/// <summary>
		/// The title of the approval request state - Pending, Denied, etc.
		/// </summary>
		private string title;

		/// <summary>
		/// Ctor
		/// </summary>
		private ApprovalStateInfo(ADM_APPROVALSTATE_ENUM state, string smallIcon, string bigIcon, string title)
		{
			this.state = state;
			this.smallIcon = smallIcon;
			this.bigIcon = bigIcon;
			this.title = title;
		}

		/// <summary>
		/// Gets the state of the approval request.
		/// </summary>
		/// <value>The state.</value>
		public ADM_APPROVALSTATE_ENUM State
		{
			get
			{
				return state;
			}
		}

		/// <summary>
		/// Gets the small icon of the approval request.
		/// </summary>
		/// <value>The small icon.</value>
		public string SmallIcon
		{
			get
			{
                return smallIcon;
			}
		}

		public string BigIcon
		{
			get
			{
				return bigIcon;
			}
		}

		/// <summary>
		/// Gets the title of the approval request state - Pending, Denied, etc.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get
			{
				return title;
			}
		}

		/// <summary>
		/// Returns a new instance of the <see cref="ApprovalStateInfo"/> class.
		/// </summary>
        public static ApprovalStateInfo Create(ADM_APPROVALSTATE_ENUM state)
		{
			// A new instance is built per call; titles come from resources in the current UI
			// culture.
			switch (state)
			{
				case ADM_APPROVALSTATE_ENUM.ADM_STATE_NEW:
					return new ApprovalStateInfo(
						state, "approval.pending.png", "approval.pending.big.png", global::Resources.Strings.Pending);

				case ADM_APPROVALSTATE_ENUM.ADM_STATE_APPROVED:
					return new ApprovalStateInfo(
						state, "approval.approved.png", "approval.approved.big.png", global::Resources.Strings.Approved);

				case ADM_APPROVALSTATE_ENUM.ADM_STATE_DENIED:
					return new ApprovalStateInfo(
						state, "approval.denied.png", "approval.denied.big.png", global::Resources.Strings.Denied);

				case ADM_APPROVALSTATE_ENUM.ADM_STATE_CANCELED:
					return new ApprovalStateInfo(
						state, "approval.cancelled.png", "approval.cancelled.big.png", global::Resources.Strings.Cancelled);

				// Any other state returns null, and callers must check for it.
				default:
					return null;
			}
		}
	}
}
