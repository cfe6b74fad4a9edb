namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	/// <summary>
	/// Represents a result of an operation that is protected by 
	/// the brute force protection subsystem.
	/// </summary>
	public class ProtectableOperationResult
	{
		/// <summary>
		/// Can be any object; the filter sends it as the response body in place of this wrapper.
		/// </summary>
		private object operationResult;
		/// <summary>
		/// Null when no ticket was issued; the filter then adds no ticket header.
		/// </summary>
		private string temporaryTicket;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProtectableOperationResult"/> class.
		/// </summary>
		/// <param name="operationResult">
		/// The operation result.
		/// </param>
		/// <param name="temporaryTicket">
		/// The temporary ticket.
		/// </param>
		public ProtectableOperationResult(object operationResult, string temporaryTicket)
		{
			this.operationResult = operationResult;
			this.temporaryTicket = temporaryTicket;
		}

		/// <summary>
		/// Gets the operation's result data.
		/// </summary>
		/// <value>
		/// The result of a performed operation in a JSON serializable format.
		/// </value>
		public object OperationResult
		{
			get { return operationResult; }
		}

		/// <summary>
		/// Gets the temporary ticket.
		/// </summary>
		/// <value>
		/// A temporary ticket.
		/// </value>
		public string TemporaryTicket
		{
			get { return temporaryTicket; }
		}
	}
}
