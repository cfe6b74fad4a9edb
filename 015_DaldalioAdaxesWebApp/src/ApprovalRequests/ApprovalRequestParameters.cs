/*
 * Holds an approval request's reason, set by the constructor and changeable through Reason.
 */
namespace Daldalio.Adaxes.Web.App.ApprovalRequests {
	
	public class ApprovalRequestParameters {
		
		private string reason;
		
		public ApprovalRequestParameters ( string reason ) {
			this.reason = reason;
		}
		
		public string Reason {
			get => reason;
			set => reason = value;
		}
	}
}
