namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Defines the operation result type.
	/// </summary>
	public enum OperationResultType {
		/// <summary>
		/// Operation is succeded.
		/// </summary>
		Success,

		/// <summary>
		/// There was an error in operation.
		/// </summary>
		Error,

		/// <summary>
		/// Operation is still executing.
		/// </summary>
		Pending,

		/// <summary>
		/// Operation was executed with warnings.
		/// </summary>
		Warning
	}
}
