namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Encapsulates information for a pending operation.
	/// </summary>
	/// <remarks>
	/// 	<para>You can use this object to track operation state.</para>
	/// 	<para>
	///	Besides, client may call the <see cref="Cancel"/> method
	///	to interrupt the execution of the operation.
	///	It also may notify the server that it has left the page, by calling <see cref="Leave"/>.
	/// 	</para>
	/// </remarks>
	public interface IPendingOperation {
		/// <summary>
		/// Cancels pending operation.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Indicates that user has left the background request page.
		/// </summary>
		void Leave();

		/// <summary>
		/// Gets the status of the pending operation.
		/// </summary>
		PendingOperationStatus Status { get; }
	}
}
