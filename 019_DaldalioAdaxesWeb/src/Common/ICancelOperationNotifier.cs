namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Notifies whether a pending operation has been canceled by user.
	/// </summary>
	public interface ICancelOperationNotifier {
		/// <summary>
		/// Ensures that users request has not been stopped.
		/// </summary>
		void EnsureNotCanceled();
	}
}
