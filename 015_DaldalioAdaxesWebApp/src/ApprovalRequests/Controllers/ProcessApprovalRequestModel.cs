namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Controllers
{
	/// <summary>
	/// Describes a model for processing an approval request.
	/// </summary>
	public class ProcessApprovalRequestModel
	{
		/// <summary>
		/// The reason of approval or denial of the approval request.
		/// </summary>
		private readonly string reason;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessApprovalRequestModel"/> class.
		/// </summary>
		/// <param name="reason">The reason of approval or denial of the approval request.</param>
		public ProcessApprovalRequestModel(string reason)
		{
			// The reason is stored as given; null or empty values are not rejected here and pass
			// on to the approve or deny call.
			this.reason = reason;
		}

		/// <summary>
		/// Gets the reason of approval or denial of the approval request.
		/// </summary>
		public string Reason => this.reason;
	}
}
